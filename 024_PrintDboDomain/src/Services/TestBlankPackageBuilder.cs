/*
 * Declares the test blank package builder, which has no members of its own.
 */
using PrintDbo.Domain.Shared.Services;

namespace PrintDbo.Domain.Services;

internal class TestBlankPackageBuilder : ITestBlankPackageBuilder
{
}
