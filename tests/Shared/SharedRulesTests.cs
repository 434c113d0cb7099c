/*
 * Checks three shared rules without a running program: EAN-13 validation of registration numbers,
 * the keyword matcher for scanner names, and scoped invalidation of memory cache entries.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Shared.Application;
using Shared.Application.Contracts.Services;
using Shared.Domain;
using Shared.Domain.Extensions;
using Shared.Domain.Services;

namespace Tests.Shared;

public class SharedRulesTests
{
    [Fact]
    public void IsValidEan13_ChecksLengthDigitsAndTheCheckDigit()
    {
        // The expected results follow the EAN-13 check digit, where weights 1 and 3 alternate over
        // the first twelve digits. So 2500000000003 sums to 2+5·3 = 17 and needs 3 to reach 20,
        // while 2500014000006 sums to 2+15+3+4 = 24 and needs 6, so a final 7 fails.
        Assert.True("2500000000003".IsValidEan13());
        Assert.True("2500014000006".IsValidEan13());
        Assert.False("2500014000007".IsValidEan13());
        Assert.False("250001400000".IsValidEan13());
        Assert.False("25000140000A6".IsValidEan13());
        Assert.False(((string)null).IsValidEan13());
    }

    [Fact]
    public void KeywordMatcher_MatchesScannerNamesByWords_IgnoringCaseBracketsAndPunctuation()
    {
        var services = new ServiceCollection();
        services.ConfigureSharedDomain();
        var matcher = services.BuildServiceProvider().GetRequiredService<IMatcher<string>>();

        // Every keyword must appear as a word of the name, with case, extra words and the
        // bracketed part ignored, so i2900 against i2600 fails.
        Assert.True(matcher.IsMatch("Kodak i2600 (USB) scanner", "kodak I2600"));
        Assert.False(matcher.IsMatch("Kodak i2600", "Kodak i2900"));
        Assert.False(matcher.IsMatch("Kodak", " "));
        // Normalizing upper-cases the text, drops the punctuation and the bracketed suffix, and
        // joins the remaining words with underscores.
        Assert.Equal("KODAK_I2600", matcher.NormalizeString("Kodak, i2600 [v1]"));
    }

    [Fact]
    public void CacheScope_Invalidate_DropsTheEntriesOfThatScopeOnly()
    {
        var services = new ServiceCollection();
        services.AddMemoryCache();
        services.ConfigureSharedApplicationServices();
        var sp = services.BuildServiceProvider();
        var cache = sp.GetRequiredService<IMemoryCache>();
        var scopes = sp.GetRequiredService<ICacheScopeManager>();

        cache.Set("kim", 1, scopes.CreateOptions("exam-1"));
        cache.Set("other", 2, scopes.CreateOptions("exam-2"));
        // Invalidate drops only the entries created under exam-1 before the call. Options created
        // for exam-1 afterwards belong to a fresh scope, so kim-again survives.
        scopes.Invalidate("exam-1");
        cache.Set("kim-again", 3, scopes.CreateOptions("exam-1"));

        Assert.False(cache.TryGetValue("kim", out _));
        Assert.True(cache.TryGetValue("other", out _));
        Assert.True(cache.TryGetValue("kim-again", out _));
    }
}
