// Global using directives

global using System;
global using Crypto.Application.Contracts.Services;
global using System.Runtime.CompilerServices;
