/*
 * Saves high-resolution screenshots. A request from TakeHiResShot or the K key is picked up in
 * LateUpdate, which either captures one frame or, when multiplePicture is set, starts a burst
 * coroutine. Each capture renders the main camera into an offscreen render texture of resWidth by
 * resHeight, reads it back into a texture, encodes it as PNG and writes the file under the
 * persistent data path.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class ScreenShotTaker : MonoBehaviour
{
    public int resWidth = 2048;
    public int resHeight = 3072;
    public float takePictureRate = 0.2f;
    public int amountToTake = 3;

    private bool takeHiResShot = false;
    public bool multiplePicture = false;
    private bool locked = false;
    private Camera cam;


    void Start()
    {
   
    }
    void Update()
    {
   
    }
    
    public static string ScreenShotName(int width, int height)
    {
        // The millisecond timestamp keeps file names from a burst distinct. File.WriteAllBytes
        // throws if the screenshots folder does not exist.
        return string.Format(Application.persistentDataPath + "/screenshots/screen_{1}x{2}_{3}.png", 
                             Application.dataPath, 
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss.fff"));
    }
    
    public void TakeHiResShot()
    {
        takeHiResShot = true;
    }
    
    void LateUpdate()
    {
        takeHiResShot |= Input.GetKeyDown("k");
        if (takeHiResShot)
        {
            
            if(multiplePicture)
            {
                if(!locked)
                {
                    // locked stops a second burst from starting while one runs; requests made
                    // during a burst are dropped.
                    locked = true;
                    StartCoroutine(TakeMultiple());
                }
            }
            else
            {
                TakeScreenShot();
            }
        }
        // Cleared every frame, so each request fires once.
        takeHiResShot = false;
    }
    
    IEnumerator TakeMultiple()
    {
        // Counts from 1 to amountToTake inclusive. With amountToTake 3 that gives three shots,
        // each followed by a wait of takePictureRate seconds.
        int amounth = 1;
        while( amounth<= amountToTake)
        {
            TakeScreenShot();
            yield return new WaitForSeconds(takePictureRate);
            amounth++;
        }
        locked = false;
        yield return 0;
    }
    
    void TakeScreenShot()
    {
        if(cam==null)
        {
            // The camera is found by name once and then cached.
            cam= GameObject.Find("Main Camera").camera;
        }
     
        RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
        
        // Setting targetTexture makes Render draw offscreen. RenderTexture.active makes ReadPixels
        // read from rt. Both are reset afterwards so later frames render to the screen again.
        cam.targetTexture = rt;
        Texture2D screenShot = new Texture2D(resWidth,resHeight, TextureFormat.RGB24, false);
        cam.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
        cam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        string filename = ScreenShotName(resWidth, resHeight);
        File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", filename));
    }   
}
