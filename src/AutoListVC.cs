/*
 * Manages a list whose first child is a hidden template: BuildNode clones it into a new active
 * child, and Clear removes all other children.
 */
using UnityEngine;
using UnityEngine.UI;

class AutoListVC : MonoBehaviour
{
    private Transform tempNode;
    void InitTempNode()
    {
        tempNode = transform.GetChild(0);
        tempNode.gameObject.SetActive(false);
    }

    public Transform BuildNode()
    {
        if (tempNode == null)
            InitTempNode();
        Transform newNode = GameObject.Instantiate(tempNode);
        newNode.SetParent(transform, false);
        newNode.gameObject.SetActive(true);
        return newNode;
    }

    public void Clear()
    {
        if (tempNode == null)
            InitTempNode();
        // Destroy is deferred to the end of the frame, so indexes stay valid in this loop and
        // cleared nodes remain children until then.
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child != tempNode)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }
}
