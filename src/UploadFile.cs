/*
 * Uploads image bytes to a fixed URL and downloads textures into UITexture components, using
 * coroutines run on this MonoBehaviour. Awake stores the latest instance for GetSingleton, so
 * GetSingleton returns null before any Awake and returns the last-awoken instance if several
 * exist. AddTexture waits for the end of the frame, posts the bytes as the form field avatar, and
 * hands the request to a second coroutine that waits for it and logs the outcome.
 */
using UnityEngine;
using System.Collections;
using System.IO;


public class UploadFile : MonoBehaviour
{

    private static UploadFile Instance;
    private string url = "http://203.0.113.20:8988/upload.php";
    private string path { get { return Application.persistentDataPath + "/ceshi.png"; } }

    void Awake()
    {
        Instance = this;
    }
    public static UploadFile GetSingleton()
    {
        return Instance;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void AddTexture(byte[] bytes)
    {
        StartCoroutine(UploadTexture2d(bytes));
    }

    IEnumerator UploadTexture2d(byte[] bytes)
    {

        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddBinaryData("avatar", bytes);
        WWW www = new WWW(url, form);

        StartCoroutine(PostData(www));

    }

    IEnumerator PostData(WWW www)
    {
        yield return www;
        // Logged once the request finishes: success, or the error of a failed upload.
        if (string.IsNullOrEmpty(www.error)) Debug.Log("上传成功");
        else Debug.LogError(www.error);
    }

    public void GetTexture(int tag, UITexture texture)
    {
    }

    /// <summary>
    /// Callers must start this with StartCoroutine themselves; the download URL is
    /// Const.NET.UPLOAD_FILE with name appended directly.
    /// </summary>
    public IEnumerator NetworkTexture(string name, UITexture texture)
    {

        string path = Const.NET.UPLOAD_FILE + name;
        WWW www = new WWW(path);
        yield return www;
        // Assigned once the download finishes, unless it failed.
        if (string.IsNullOrEmpty(www.error)) texture.mainTexture = www.texture;
    }

    public void StorePhoto(string name, byte[] bytes)
    {
        // Each name has its own file.
        File.WriteAllBytes(Application.persistentDataPath + "/" + name, bytes);
    }




}
