/*
 * Single-method contract: implementers expose a parameterless Validate returning nothing.
 */
namespace Talbevia.Contracts
{
    public interface IValidatable
    {
        void Validate();
    }
}
