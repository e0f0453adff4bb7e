/*
 * Callback shapes that write an object through a JsonWriter: untyped internal, typed public.
 */
namespace LitJson
{
    internal delegate void ExporterFunc (object obj, JsonWriter writer);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
