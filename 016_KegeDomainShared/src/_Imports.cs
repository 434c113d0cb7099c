global using System.ComponentModel.DataAnnotations;
global using System.ComponentModel.DataAnnotations.Schema;
global using System.Text.Json.Serialization;
global using System.Xml.Serialization;
global using Kege.Domain.Shared.Entities;
