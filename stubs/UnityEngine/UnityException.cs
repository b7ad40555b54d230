// Stands in for UnityEngine.UnityException: what the engine throws, e.g. reading a texture that is not readable.
namespace UnityEngine
{
    public class UnityException : System.Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
