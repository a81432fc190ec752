/*
 * Takes screenshots on LeftShift shortcuts: Shift+S saves the full screen as a timestamped PNG,
 * while Shift+G cuts a centred square from the screen, scales it to m_TextureSize and writes it
 * under Pict/ScreenShot two folders above the data path. When m_topObj is set, Shift+G instead
 * activates each of its children in turn, captures it under the child's name and deactivates it
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Nordavik.SS
{
    public class ScreenShot : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_topObj = null;

        [SerializeField]
        private int m_TextureSize = 200;

        // Update is called once per frame
        void Update()
        {
            // スクリーンショット
            if (Input.GetKeyDown(KeyCode.S) && Input.GetKey(KeyCode.LeftShift)) {
              // Names are timestamps to the second, so two captures within one second get the same
              // file name.
              ScreenCapture.CaptureScreenshot(DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png");
            }

            // 透過スクリーンショット
            if (Input.GetKeyDown(KeyCode.G) && Input.GetKey(KeyCode.LeftShift)) {

              if (null != m_topObj)
              {
                StartCoroutine(CaptureWithAlphaAll());
              }
              else {
                StartCoroutine(CaptureWithAlpha());
              }
            }
        }

        private IEnumerator CaptureWithAlpha(string name = null) {
            // Waits for end of frame so the frame is fully rendered before it is read back as a
            // texture.
            yield return new WaitForEndOfFrame();
            Texture2D tex = ScreenCapture.CaptureScreenshotAsTexture();
            int width = tex.width;
            int height = tex.height;
            // Takes a height by height square centred horizontally: a 1920x1080 screen gives x =
            // 960 - 540 = 420 and a 1080 square.
            var pixel = tex.GetPixels(width / 2 - height / 2, 0, height, height);

            var texAlpha = new Texture2D(height, height, TextureFormat.ARGB32, false);
            texAlpha.SetPixels(pixel);
            texAlpha.Apply();
            // Keeps the square texture so it can still be destroyed after texAlpha is replaced by
            // the resized copy.
            var texSquare = texAlpha;
            texAlpha = CreateResizeTex(texAlpha, m_TextureSize, m_TextureSize);
            var bytes = texAlpha.EncodeToPNG();
            Destroy(tex);
            Destroy(texSquare);
            Destroy(texAlpha);
            if(name == null) {
                name = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            }

            var path = Application.dataPath + "/../../Pict/ScreenShot/" + name + ".png";
            File.WriteAllBytes(path, bytes);
            Debug.Log("Write done! " + path);
        }

        private IEnumerator CaptureWithAlphaAll() { 
            for(int i = 0; i < m_topObj.transform.childCount; i++) {
                Transform obj = m_topObj.transform.GetChild(i);
                obj.gameObject.SetActive(true);
                // The 0.2 second wait gives the newly activated child time to render, and yielding
                // the nested coroutine keeps the child active until its capture is written.
                yield return new WaitForSeconds(0.2f);
                yield return StartCoroutine(CaptureWithAlpha(obj.name));
                obj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Blit scales the source into a temporary render texture, and ReadPixels reads from
        /// whichever render texture is active, so the active one is swapped in and restored
        /// afterwards and the temporary is released.
        /// </summary>
        private static Texture2D CreateResizeTex(Texture2D texture, int width, int height)
        {
            var rt = RenderTexture.GetTemporary(width, height);
            Graphics.Blit(texture, rt);
            var prevRT = RenderTexture.active;
            RenderTexture.active = rt;
            var resizedTexture = new Texture2D(width, height);
            resizedTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            resizedTexture.Apply();
            RenderTexture.active = prevRT;
            RenderTexture.ReleaseTemporary(rt);
            return resizedTexture;
        }
    }
}
