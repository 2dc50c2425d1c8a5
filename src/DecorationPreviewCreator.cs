/*
 * Captures preview images: pressing F1 renders each of five cameras off-screen at screenWidth by
 * screenHeight, 1280 by 720 unless set in the inspector. Each result is encoded as JPG and written
 * under Application.persistentDataPath as Floor, Ceiling, Brick, WallTop and WallDown .jpg,
 * overwriting earlier files.
 */
using System.IO;
using UnityEngine;

public class DecorationPreviewCreator : MonoBehaviour
{
    public Camera FloorCam;
    public Camera CeilingCam;
    public Camera BrickCam;
    public Camera WallTopCam;
    public Camera WallDownCam;

    Texture2D FloorTex;
    Texture2D CeilingTex;
    Texture2D BrickTex;
    Texture2D WallTopTex;
    Texture2D WallDownTex;
    [SerializeField]
    int screenWidth = 1280;
    [SerializeField]
    int screenHeight = 720;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            FloorTex = RenderCameraToTexture2DWithResolution(FloorCam, screenWidth, screenHeight);
            var imgData = FloorTex.EncodeToJPG();
            SaveJpgToFile("Floor", imgData);

            CeilingTex = RenderCameraToTexture2DWithResolution(CeilingCam, screenWidth, screenHeight);
            imgData = CeilingTex.EncodeToJPG();
            SaveJpgToFile("Ceiling", imgData);

            BrickTex = RenderCameraToTexture2DWithResolution(BrickCam, screenWidth, screenHeight);
            imgData = BrickTex.EncodeToJPG();
            SaveJpgToFile("Brick", imgData);

            WallTopTex = RenderCameraToTexture2DWithResolution(WallTopCam, screenWidth, screenHeight);
            imgData = WallTopTex.EncodeToJPG();
            SaveJpgToFile("WallTop", imgData);

            WallDownTex = RenderCameraToTexture2DWithResolution(WallDownCam, screenWidth, screenHeight);
            imgData = WallDownTex.EncodeToJPG();
            SaveJpgToFile("WallDown", imgData);
        }
    }
    void SaveJpgToFile(string fileName, byte[] jpgData)
    {
        File.WriteAllBytes(Application.persistentDataPath + Path.DirectorySeparatorChar + fileName + ".jpg", jpgData);    
    }
    /// <summary>
    /// Renders the camera once into a temporary RenderTexture with a 24-bit depth buffer and makes
    /// it active so ReadPixels copies from it. It applies the pixels, resets the camera and global
    /// render targets to null and destroys the RenderTexture; the caller owns the returned
    /// Texture2D.
    /// </summary>
    public static Texture2D RenderCameraToTexture2DWithResolution(Camera cam, int width, int height)
    {
        RenderTexture rt = new RenderTexture(width, height, 24);
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        cam.targetTexture = rt;
        cam.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenShot.Apply();
        cam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        return screenShot;
    }
}
