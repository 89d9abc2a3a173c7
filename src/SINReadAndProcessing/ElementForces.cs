using System.Collections.Generic;

namespace SINReadAndProcessing
{
    /// <summary>
    /// The beam end forces of one result case: element to [end, N Vy Vz Mx My Mz].
    /// </summary>
    public class ElementForces
    {
        public string Name { get; }
        public IDictionary<int, double[,]> Forces { get; }

        public ElementForces(string name, IDictionary<int, double[,]> forces)
        {
            Name = name;
            Forces = forces;
        }
    }
}
