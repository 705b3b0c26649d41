/*
 * Keeps the extensions in a list that only this assembly can fill or clear, and hands them out
 * read-only by position.
 */
using System.Collections.Generic;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// The product extensions that ReadConfigurationFile found, in file order.
    /// </summary>
    public class ProductExtensions : IProductExtensions
    {
        private readonly List<ProductExtension> extensions = new List<ProductExtension>();

        public int Count => extensions.Count;

        /// <summary>
        /// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public IProductExtension this[int index] => extensions[index];

        internal void Add(ProductExtension extension)
        {
            extensions.Add(extension);
        }

        internal void Clear()
        {
            extensions.Clear();
        }
    }
}
