// Stand-in for the Prime31 plugins' error object: carries the failure message.
namespace Prime31
{
    public class P31Error
    {
        public string message { get; private set; }

        public P31Error(string message)
        {
            this.message = message;
        }
    }
}
