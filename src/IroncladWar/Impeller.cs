/*
 * Declares a generic TryParse-shaped delegate: string in, typed out-result, bool returned.
 */
namespace IroncladWar
{
public delegate bool TryParseDelegate<T>(string value, out T result);
}
