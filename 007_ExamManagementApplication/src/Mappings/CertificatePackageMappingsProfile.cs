/*
 * Registers AutoMapper maps that build certificate package entities from the domain model, turn
 * raw byte arrays into Certificate entities or parsed X509Certificate2 objects, and project
 * entities to contract models. Contract certificates get their Subject and validity dates by
 * parsing the stored bytes after the member-by-member copy.
 */
using System.Security.Cryptography.X509Certificates;
using AutoMapper;
using ExamManagement.Domain.Shared.Entities;
using CertificatePackage = ExamManagement.Domain.Shared.Models.CertificatePackage;

namespace ExamManagement.Application.Mappings;

internal class CertificatePackageMappingsProfile : Profile
{
    public CertificatePackageMappingsProfile()
    {
        CreateMap<CertificatePackage, Domain.Shared.Entities.CertificatePackage>()
            .ForMember(d => d.Certificates, o => o.MapFrom(s => s));

        CreateMap<byte[], Certificate>()
            .ForMember(d => d.Data, o => o.MapFrom(s => s));
        CreateMap<byte[], X509Certificate2>()
            .ConvertUsing<X509Certificate2TypeConverter>();

        CreateMap<Domain.Shared.Entities.CertificatePackage, Contracts.Models.CertPackage>();
        CreateMap<Certificate, Contracts.Models.Certificate>()
            .AfterMap((s, d) =>
            {
                // The bytes are parsed again on every mapping and the certificate is disposed as
                // soon as its fields are copied. Bytes that are not a valid certificate make the
                // constructor throw, which fails the mapping.
                using var cert = new X509Certificate2(s.Data);
                d.Subject = cert.Subject;
                d.NotBefore = cert.NotBefore;
                d.NotAfter = cert.NotAfter;
            });
    }

    private class X509Certificate2TypeConverter : ITypeConverter<byte[], X509Certificate2>
    {
        public X509Certificate2 Convert(
            byte[] source,
            X509Certificate2 destination,
            ResolutionContext context)
        {
            // Each conversion creates a new certificate object, which the caller then owns and
            // must dispose.
            return new X509Certificate2(source);
        }
    }
}
