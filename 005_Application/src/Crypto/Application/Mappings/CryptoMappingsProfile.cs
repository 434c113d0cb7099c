/*
 * Defines the AutoMapper maps that CryptoService relies on. A CSP provider becomes a Token with
 * its container and provider. An X.509 certificate becomes a TokenCertificate whose RegNumber is
 * taken from the certificate's CN() value, and which also carries the serial number and
 * thumbprint.
 */
using AutoMapper;
using Crypto.Application.Contracts.Models;
using Kim.Crypto.Interfaces;
using Kim.Extension;
using System.Security.Cryptography.X509Certificates;

namespace Crypto.Application.Mappings;

internal class CryptoMappingsProfile : Profile
{
    public CryptoMappingsProfile()
    {
        CreateMap<ICspProvider, Token>()
            .ForMember(d => d.Container, o => o.MapFrom(s => s.Container))
            .ForMember(d => d.Provider, o => o.MapFrom(s => s.Provider));

        CreateMap<X509Certificate2, TokenCertificate>()
            .ForMember(d => d.RegNumber, o => o.MapFrom(s => s.CN()))
            .ForMember(d => d.SerialNumber, o => o.MapFrom(s => s.SerialNumber))
            .ForMember(d => d.Thumbprint, o => o.MapFrom(s => s.Thumbprint));
    }
}
