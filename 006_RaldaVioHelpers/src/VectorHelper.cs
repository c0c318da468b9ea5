/*
 * Rounding and string parsing helpers for Unity vectors.
 */
using UnityEngine;

namespace RaldaVio.Helpers
{
    public static class VectorHelper
    {
        /// <summary>
        /// Math.Round rounds halves to even, so 0.25 with one digit becomes 0.2, not 0.3; the cast
        /// back gives the nearest float, not an exact decimal.
        /// </summary>
        public static Vector2 Round(this Vector2 vector, int digits = 1)
        {
            return new Vector2((float) System.Math.Round(vector.x, digits), (float) System.Math.Round(vector.y, digits));
        }
        
        public static Vector3 Round(this Vector3 vector, int digits = 1)
        {
            return new Vector3((float) System.Math.Round(vector.x, digits), (float) System.Math.Round(vector.y, digits), (float) System.Math.Round(vector.z, digits));
        }

        /// <summary>
        /// Fewer than two parts gives zero, two parts leave z at 0, and extra parts are ignored;
        /// float.Parse follows the current culture, and any failure, including a null value, is
        /// logged and returns zero.
        /// </summary>
        public static Vector3 ToVector3(string value, char splitChar)
        {
            try
            {
                var vector = Vector3.zero;
                var strVector = value.Split(splitChar);
                if (strVector.Length < 2) return vector;

                vector.x = float.Parse(strVector[0]);
                vector.y = float.Parse(strVector[1]);
                if (strVector.Length > 2) vector.z = float.Parse(strVector[2]);
                return vector;
            }
            catch (System.Exception e)
            {
                e.Log($"Can`t parse [{value}] by [{splitChar}] to Vector3");
            }

            return Vector3.zero;
        }
    }
}
