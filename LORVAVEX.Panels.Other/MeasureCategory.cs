using System.Collections.Generic;

namespace LORVAVEX.Panels.Other
{
    // Container for group of statistical measures, used to create nested measure structure
    internal class MeasureCategory
    {
        public MeasureCategory()
        {
            NestedMeasures = new List<object>();
        }

        // Specific to category
        public string Name { get; set; }
        /// <summary>
        /// Holds a trait category prefix. Measures and categories whose IDs start with it nest
        /// here.
        /// </summary>
        public string ID { get; set; }

        // List of objects nested into this category
        public List<object> NestedMeasures { get; private set; }

        // Indicates if measure category is available
        public bool Available { get; set; }
    }
}
