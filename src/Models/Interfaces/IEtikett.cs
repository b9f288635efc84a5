/*
 * COM-visible contract for a label that exposes only its name.
 */
namespace zenlera.Etikettierung.Models.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IEtikett
    {
        string Name { get; set; }
    }
}
