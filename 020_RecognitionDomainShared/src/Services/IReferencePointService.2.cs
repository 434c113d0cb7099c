using Recognition.Domain.Shared.Models;
using System.Collections.Generic;
using System.Drawing;

namespace Recognition.Domain.Shared.Services
{
    public interface IReferencePointService
    {
        /// <summary>
        /// Trouve les points de réference dans l'image
        /// </summary>
        List<Point> Find(byte[] image);

        /// <summary>
        /// Valide les points de réference selon la configuration du formulaire
        /// </summary>
        bool Validate(List<Point> candidates, List<int> configAngles);
    }
}
