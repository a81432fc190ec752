/*
 * Builds a share message from localized texts and the store links, closes popups, takes a
 * screenshot and passes both to SocialConnector.Share. The button callbacks call Share, which runs
 * ShareCol as a coroutine so the capture happens after the popups are gone.
 */
using SocialConnector;
using System.Collections;
using System.IO;
using UnityEngine;

public class ShareController : MonoBehaviour {

    static readonly string STR_APP_DL_URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.app"; 
    static readonly string STR_APP_DL_URL_IOS = "https://itunes.apple.com/jp/app/id0000000000?mt=8";

    //==============================================
    // ボタンコールバック 
    //==============================================
    public void Share_weaponList() {
        Share(GameUtility.SearchNormalText(132) + "\niOS\n" +  STR_APP_DL_URL_IOS + "\nandroid\n" + STR_APP_DL_URL_ANDROID + "\n#"+GameUtility.SearchNormalText(133));
    }
    public void Share_ranking() {
        Share("\niOS\n" + STR_APP_DL_URL_IOS + "\nandroid\n" + STR_APP_DL_URL_ANDROID + "\n#" + GameUtility.SearchNormalText(133));
    }
    void Share(string _str) {
        Debug.Log("Share " + _str);

        GameUtility.DestroyAllPopup();

        //クリック直後だとスクリーンショットを撮ったときにポップアップがでるのでちょっと待つようにする
        StartCoroutine(ShareCol(_str));
    }
    IEnumerator ShareCol(string _str) {
        string imgPath = Application.persistentDataPath + "/image.png";
        // The screenshot is written after CaptureScreenshot returns, so the loop below checks once
        // per frame until the file exists. Deleting the previous image first keeps a stale file
        // from ending that wait at once.
        File.Delete(imgPath); // 前回のシェア画像が残っているかもしれない
        ScreenCapture.CaptureScreenshot("image.png");

        while(true) {
            if( File.Exists( imgPath ) ) {
                break;
            }

            yield return null;
        }

        string tweetURL = string.Empty;
        SocialConnector.SocialConnector.Share(_str, tweetURL, imgPath);
    }
}
