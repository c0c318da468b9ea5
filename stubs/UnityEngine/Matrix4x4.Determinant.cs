// Stand-in for UnityEngine.Matrix4x4.determinant: cofactor expansion along the first row.
namespace UnityEngine
{
    public partial struct Matrix4x4
    {
        public float determinant
        {
            get
            {
                var m = this;
                float Minor(int c)
                {
                    var cols = new int[3];
                    for (int j = 0, k = 0; j < 4; j++) if (j != c) cols[k++] = j;
                    float M(int r, int i) => m[r, cols[i]];
                    return M(1, 0) * (M(2, 1) * M(3, 2) - M(2, 2) * M(3, 1)) - M(1, 1) * (M(2, 0) * M(3, 2) - M(2, 2) * M(3, 0)) + M(1, 2) * (M(2, 0) * M(3, 1) - M(2, 1) * M(3, 0));
                }
                return m[0, 0] * Minor(0) - m[0, 1] * Minor(1) + m[0, 2] * Minor(2) - m[0, 3] * Minor(3);
            }
        }
    }
}
