using UnityEngine;
using UnityEngine.UI;

public class AlertsVC : MonoBehaviour
{
    /// <summary>
    /// Holds the one live container, so alerts stack in it instead of building new panels.
    /// </summary>
    static AlertsVC Shared;

	// Use this for initialization
	void Start () {
        Shared = this;
	}
    private void OnDestroy()
    {
        Shared = null;
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// 获取Panel
    /// </summary>
    /// <param name="parent">Alert Panel的直接Parent</param>
    /// <returns></returns>
    public static Transform Create(Transform parent)
    {
        // Shared is set in Start, so two Create calls in one frame can build two panels.
        if (Shared == null)
        {
            return TransformUtil.BuildPrefab(parent.root, "Prefab/AlertsPanel", true);
        }

        return Shared.transform;
    }

    /// <summary>
    /// The container removes itself once its last alert is gone, and the next Create builds a fresh
    /// one.
    /// </summary>
    void OnTransformChildrenChanged()
    {
        if (this.transform.childCount == 0)
        {
            Destroy(this.gameObject);
        }
    }
}
