/*
 * Serializable holder that carries a raw byte payload in one public field.
 */
using System;

namespace RaldaVio.Common.SerializedObjects
{
    [Serializable]
    public class BytesDTO
    {
        public byte[] Data;

        public BytesDTO()
        {
        }
    }
}
