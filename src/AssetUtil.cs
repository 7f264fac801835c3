/*
 * Puts sprites onto UI Images from one of two sources. When useStreamAsset is set, a coroutine on
 * MainVC.shared fetches the file from streaming assets with UnityWebRequest; otherwise Resources
 * loads it at once. A separate overload reads a sprite out of an asset bundle file.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

class AssetUtil
{
    public static bool useStreamAsset = false;
    public static readonly string STREAMING_ASSET_PATH = Application.dataPath + "!assets";
    public delegate void LoadDelegate(Sprite sprite);
    public static void LoadSprite(Transform trans, string path, string ext, LoadDelegate loadDelegate)
    {
        if (useStreamAsset)
        {
            // The streaming branch needs the file extension, appended here; the Resources branch
            // uses the path without it.
            MainVC.shared.StartCoroutine(LoadSprite(trans, path + "." + ext, loadDelegate));
        }
        else
        {
            Sprite sprite = Resources.Load<Sprite>(path);
            trans.GetComponent<Image>().sprite = sprite;
            if (loadDelegate != null)
                loadDelegate(sprite);
        }
    }

    private static IEnumerator LoadSprite(Transform trans, string path, LoadDelegate loadDelegate)
    {
        Image image = trans.GetComponent<Image>();
        // The Image stays invisible until the texture arrives, and it stays so if the request
        // fails, without the delegate being called.
        image.color = Color.clear;
        //文件路径  
        string assetPath = Application.streamingAssetsPath + "/" + path;
        if (Application.platform != RuntimePlatform.Android)
        {
            assetPath = "file://" + assetPath;
        }
        UnityWebRequest request = new UnityWebRequest(assetPath);
        DownloadHandlerTexture handler = new DownloadHandlerTexture(true);
        request.downloadHandler = handler;
        yield return request.SendWebRequest();

        if (!request.isNetworkError && !request.isHttpError)
        {
            Sprite sprite = Sprite.Create(handler.texture, new Rect(0, 0, handler.texture.width, handler.texture.height), Vector2.zero);
            image.sprite = sprite;
            image.color = Color.white;
            if (loadDelegate != null)
            {
                loadDelegate(sprite);
            }

        }
        else
        {
            LogVC.Log("Load " + assetPath + " error." + request.error);
        }

    }

    public static void Release()
    {
        Resources.UnloadUnusedAssets();
    }

    public static Sprite LoadSprite(string path)
    {
        AssetBundle bundle = AssetBundle.LoadFromFile(STREAMING_ASSET_PATH + "/" + path);
        // The asset is looked up by file name without extension, e.g. "ui/icon.ab" gives "icon";
        // Unload(false) frees the bundle but keeps the loaded sprite.
        Sprite sprite = bundle.LoadAsset<Sprite>(System.IO.Path.GetFileNameWithoutExtension(path));
        bundle.Unload(false);
        return sprite;
    }
}
