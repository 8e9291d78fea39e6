/*
 * Three request states, numbered 0 to 2 in declaration order.
 */
namespace HTTP
{
    public enum RequestState
    {
        Waiting,
        Reading,
        Done
    }
}
