/*
 * Declares ErrorLog as an Alarm subtype that adds no members of its own.
 */
namespace VelleLia.Common.Model
{
    public class ErrorLog : Alarm
    {
    }
}
