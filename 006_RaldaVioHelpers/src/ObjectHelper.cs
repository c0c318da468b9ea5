/*
 * Deep-copies a value by serializing it with SerializeHelper and deserializing the result into a
 * new T. Any failure is rethrown, wrapping the original exception as the inner exception.
 */
using System;

namespace RaldaVio.Helpers
{
    public static class ObjectHelper
    {
        public static T Clone<T>(this T source, int maxDepth = 7, bool isCheckSerializable = true)
        {
            try
            {
                return SerializeHelper.DeserializeObject<T>(SerializeHelper.SerializeObject(source, isCheckSerializable), maxDepth, isCheckSerializable);
            }
            catch (Exception e)
            {
                throw new Exception("[ObjectHelper]: Can`t clone object.", e);
            }
        }
    }
}
