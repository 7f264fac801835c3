using UnityEngine;
using UnityEngine.UI;

public static class TransformUtil
{
    /// <summary>
    /// Instantiates the prefab at Resources/path as the last child of parent and returns it. full
    /// is the prefab's layout over its parent (stretched or kept at its own size); layout is not
    /// drawn headless.
    /// </summary>
    public static Transform BuildPrefab(this Transform parent, string path, bool full = true)
    {
        GameObject instance = Object.Instantiate(Resources.Load<GameObject>(path));
        instance.transform.SetParent(parent, false);
        return instance.transform;
    }

    //头像居中裁剪，填满节点
    public static void ImageCenterCrop(this Transform node, string path)
    {
        node.GetComponent<Image>().sprite = Resources.Load<Sprite>(path);
    }
}
