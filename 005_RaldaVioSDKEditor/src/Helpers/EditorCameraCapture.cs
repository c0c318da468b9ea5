/*
 * Editor helpers that render a camera offscreen and save the result as a JPEG under the project's
 * Assets folder, then refresh the AssetDatabase so Unity imports it. One captures a single view.
 * The other renders all six cubemap faces and lays them side by side in one horizontal strip. Both
 * borrow temporary RenderTextures, read pixels through RenderTexture.active, reset the camera
 * target and active texture, and release everything at the end. outputAssetsPath is joined to
 * Application.dataPath, so "Shots/a.jpg" lands in Assets/Shots/a.jpg. File.WriteAllBytes throws if
 * that folder does not exist.
 */
using System.IO;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public class EditorCameraCapture
    {
        public static void RenderCameraToJpeg(Camera camera, Vector2Int size, int jpegQuality, string outputAssetsPath)
        {
            // 1. 创建临时 RenderTexture（使用 ARGBHalf 格式捕获带 Alpha 的图像）
            RenderTexture rt = RenderTexture.GetTemporary(size.x, size.y, 32, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB);
            rt.antiAliasing = 8; // 开启 MSAA 8x 抗锯齿
            // The camera's target is cleared again right after the render so later renders are not
            // redirected into this temporary texture.
            camera.targetTexture = rt;
            
            // 2. 渲染相机画面到 RenderTexture
            camera.Render();
            camera.targetTexture = null;
            
            // 3. 创建 RT 的 ARGB32 临时副本
            RenderTexture flippedRT = RenderTexture.GetTemporary(size.x, size.y, 32, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            // Copies the half-float render into an ARGB32 texture, whose format matches the ARGB32
            // Texture2D that ReadPixels fills.
            Graphics.Blit(rt, flippedRT);
            
            // 4. 将副本画面读取到 Texture2D
            Texture2D texture = new Texture2D(size.x, size.y, TextureFormat.ARGB32, false, false);
            // ReadPixels reads from whichever RenderTexture is active, so the copy must be made
            // active first.
            RenderTexture.active = flippedRT;
            // Reads the full rect into the texture's origin. For example, with size 640×360, every
            // pixel from (0,0) to (639,359) is copied.
            texture.ReadPixels(new Rect(0, 0, size.x, size.y), 0, 0);
            texture.Apply();
            
            // 5. 编码为 JPEG（忽略 Alpha 通道）
            byte[] jpgData = texture.EncodeToJPG(jpegQuality);
            
            // 6. 保存到 Assets 文件夹下的指定路径
            File.WriteAllBytes(Path.Combine(Application.dataPath, outputAssetsPath), jpgData);
            RenderTexture.active = null;
            // Refresh makes Unity import the file that was written straight to disk.
            AssetDatabase.Refresh();
            
            // 7. 清理资源
            RenderTexture.ReleaseTemporary(rt);
            RenderTexture.ReleaseTemporary(flippedRT);
            // Texture2D is not pooled like the temporary RenderTextures, so it is destroyed
            // explicitly.
            UnityEngine.Object.DestroyImmediate(texture);
        }
        
        public static void RenderCameraCubemapToJpeg(Camera camera, int cubemapWidth, int jpegQuality, string outputAssetsPath)
        {
            // 1. 渲染到 Cubemap 
            RenderTexture cubemap = RenderTexture.GetTemporary(cubemapWidth, cubemapWidth, 32, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB);
            // The dimension is set to Cube before rendering, because RenderToCubemap needs a
            // cube-shaped target.
            cubemap.dimension = UnityEngine.Rendering.TextureDimension.Cube;
            cubemap.antiAliasing = 8; // 开启 MSAA 8× 抗锯齿
            camera.RenderToCubemap(cubemap);

            // 2. 存放单个面的 Texture2D
            Texture2D faceTexture = new Texture2D(cubemapWidth, cubemapWidth, TextureFormat.RGBAHalf, false, false);
    
            // 3. 翻转画面的Texture
            RenderTexture flippedColorsTex = RenderTexture.GetTemporary(cubemapWidth, cubemapWidth, 32, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);

            // 4. 创建横向排列的 Texture2D（宽度 = cubemapWidth × 6，高度 = cubemapWidth）
            Texture2D panorama = new Texture2D(
                cubemapWidth * 6,      // 宽度：6个面横向排列
                cubemapWidth,    // 高度：单个面的高度
                TextureFormat.ARGB32, false, false);
            
            // 5. 从Cubemap画面获取颜色信息
            for (int face = 0; face < 6; face++)
            {
                // 直接通过GPU复制面
                RenderTexture.active = cubemap;
                // Copies slice `face` at mip 0 on the GPU. The half-float faceTexture matches the
                // cubemap's half-float format, which CopyTexture requires.
                Graphics.CopyTexture(cubemap, face, 0, faceTexture, 0, 0);
                
                // 翻转Y轴
                Graphics.Blit(faceTexture, flippedColorsTex, new Vector2(1f, -1f), new Vector2(0f, 0f));
                
                // 再读取纹理
                RenderTexture.active = flippedColorsTex;
                // Each face is written at x = cubemapWidth × face. With width 256, face 2 fills
                // columns 512–767, in CubemapFace order: +X, −X, +Y, −Y, +Z, −Z.
                panorama.ReadPixels(new Rect(0, 0, cubemapWidth, cubemapWidth), cubemapWidth * face, 0);
            }
            
            // One Apply after all six reads uploads the assembled strip once.
            panorama.Apply();

            // 6. 编码为 JPEG
            byte[] jpgData = panorama.EncodeToJPG(jpegQuality);

            // 7. 保存到 Assets 文件夹下的指定路径
            File.WriteAllBytes(Path.Combine(Application.dataPath, outputAssetsPath), jpgData);
            RenderTexture.active = null;
            AssetDatabase.Refresh();

            // 8. 清理资源
            RenderTexture.ReleaseTemporary(flippedColorsTex);
            // Both temporary RenderTextures go back to Unity's pool, and the two Texture2Ds below
            // are destroyed by hand.
            RenderTexture.ReleaseTemporary(cubemap);
            UnityEngine.Object.DestroyImmediate(faceTexture);
            UnityEngine.Object.DestroyImmediate(panorama);
        }
    }
}
