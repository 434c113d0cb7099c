/*
 * Maps the VoiceFile hierarchy onto one table where the ContentType column selects the subclass:
 * "audio/webm" rows load as WebmFile, "audio/ogg" rows as OggFile.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Voice.Domain.Shared.Entities;

namespace Voice.Domain.Shared.DbContextConfigurations;

public class VoiceFileConfiguration : IEntityTypeConfiguration<VoiceFile>
{
    public void Configure(EntityTypeBuilder<VoiceFile> builder)
    {
        builder
            .HasDiscriminator(x => x.ContentType)
            .HasValue<WebmFile>("audio/webm")
            .HasValue<OggFile>("audio/ogg");
    }
}
