using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// The product extensions of the installation-set descriptor, in file order.
    /// </summary>
    [ComVisible(true)]
    [Guid("8F0C2B18-8C9D-4ED5-8A4A-8B5F4C3D1E88")]
    public interface IProductExtensions
    {
        int Count { get; }

        IProductExtension this[int index] { get; }
    }
}
