/*
 * Declares an empty ResponseObjectHandler class with no state or behaviour.
 */
namespace Kanga
{
    public class ResponseObjectHandler
    {
    }
}
