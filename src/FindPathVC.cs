/*
 * Finds a route between two scene points over a graph of every object tagged CityPoint or
 * WayPoint, which Start collects into wayNodes. The public FindPath resets every node, matches the
 * two transforms to nodes and runs an A* search whose neighbours are the nodes within MinDist in
 * the map's local units. The result is left in pathNodes, ordered from the start onward.
 */
using System.Collections.Generic;
using UnityEngine;

public class FindPathVC : MonoBehaviour {

    /// <summary>
    /// Graph node carrying per-search state; costs and parent are overwritten during a search, so
    /// Init must run on every node before the next one.
    /// </summary>
    public class WayNode {

        public bool isWall;    // wall cannot cross

        public Transform trans;    // node postion

        public float startCost;    // start to current cost 
        public float endCost;      // current to end cost 

        public WayNode parent;     // path relationship

        public float totalCost {
            get { return startCost + endCost; }
        }

        public WayNode(Transform trans, bool isWall = false) {
            this.trans = trans;
            this.isWall = isWall;
            Init();
        }

        public void Init() {
            this.startCost = 0;
            this.endCost = 0;
            this.parent = null;
        }
    }

    public List<WayNode> wayNodes = new List<WayNode>();

    /// <summary>
    /// Cleared at the start of each public FindPath call and left empty when the start or end
    /// transform has no matching node.
    /// </summary>
    public List<WayNode> pathNodes = new List<WayNode>();

    void Start() {
        wayNodes.Clear();
        GameObject[] cityPoints = GameObject.FindGameObjectsWithTag("CityPoint");
        for (int i = 0; i < cityPoints.Length; i++) {
            GameObject go = cityPoints[i];
            wayNodes.Add(new WayNode(go.transform, false));
        }

        GameObject[] wayPoints = GameObject.FindGameObjectsWithTag("WayPoint");
        for (int i = 0; i < wayPoints.Length; i++) {
            GameObject go = wayPoints[i];
            wayNodes.Add(new WayNode(go.transform, false));
        }
    }

    public void FindPath(Transform start, Transform end) {
        // pathNodes
        pathNodes.Clear();
        WayNode startNode = null;
        WayNode endNode = null;
        foreach (WayNode node in wayNodes) {
            node.Init();
            // Matching uses else-if, so when start and end are the same transform only startNode
            // is set and the failure log runs instead of a search.
            if (node.trans == start) {
                startNode = node;
            } else if (node.trans == end) {
                endNode = node;
            }
        }

        if (startNode != null && endNode != null) {
            FindPath(startNode, endNode);
        } else {
            Debug.Log(string.Format("地图路径生成失败，起点{0} 终点{1}", startNode, endNode));
        }
    }


    // util
    public Transform map;
    public const int MinDist = 65;

    public List<WayNode> getNeibourhood(WayNode src) {
        List<WayNode> neighbours = new List<WayNode>();
        foreach (WayNode node in wayNodes) {
            if (node == src) {
                continue;
            }
            // Both positions go through InverseTransformVector, which undoes the map's rotation
            // and scale, so with a uniform map scale of 2 a world gap of 120 becomes 60 and passes
            // the limit of 65.
            if ((map.transform.InverseTransformVector(node.trans.position) - map.transform.InverseTransformVector(src.trans.position)).magnitude <= MinDist) {
                neighbours.Add(node);
            }
        }
        return neighbours;
    }

    // A* algorithm
    private void FindPath(WayNode startNode, WayNode endNode) {
        List<WayNode> openList = new List<WayNode>();
        HashSet<WayNode> closeList = new HashSet<WayNode>();
        openList.Add(startNode);
        WayNode curNode = null;
        while (openList.Count > 0) {
            curNode = openList[0];
            for (int i = 0, n = openList.Count; i < n; i++) {
                // The lowest total cost is picked; on equal totals the node nearer the end wins,
                // and otherwise the earliest node in the list stays.
                if (openList[i].totalCost < curNode.totalCost || openList[i].totalCost == curNode.totalCost && openList[i].endCost < curNode.endCost) {
                    curNode = openList[i];
                }
            }
            openList.Remove(curNode);
            closeList.Add(curNode);

            // Stopping when the end node is taken from the open list, not when it is first
            // reached, makes the path follow its lowest startCost.
            if (curNode == endNode) {
                generatePath(startNode, endNode);
                return;
            }

            foreach (WayNode neighbourNode in getNeibourhood(curNode)) {
                if (neighbourNode.isWall || closeList.Contains(neighbourNode)) {
                    continue;
                }

                // Example: a current startCost of 10 and a neighbour 5 units away gives 15; the
                // neighbour is updated if it is not yet open or its old startCost is above 15.
                float gCost = curNode.startCost + getDistanceNodes(curNode, neighbourNode);
                if (gCost < neighbourNode.startCost || !openList.Contains(neighbourNode)) {
                    neighbourNode.startCost = gCost;
                    neighbourNode.endCost = getDistanceNodes(neighbourNode, endNode);
                    neighbourNode.parent = curNode;

                    if (!openList.Contains(neighbourNode)) {
                        openList.Add(neighbourNode);
                    }
                }
            }
        }
        // over loop while add nodes
        generatePath(startNode, curNode);
        return;
    }

    /// <summary>
    /// Follows parent links back from endNode to the start node, whose parent Init cleared, then
    /// reverses so the list runs from start to end.
    /// </summary>
    private void generatePath(WayNode startNode, WayNode endNode) {
        if (endNode != null) {
            WayNode node = endNode;
            while (node != null) {
                pathNodes.Add(node);
                node = node.parent;
            }

            pathNodes.Reverse();
        }
    }

    /// <summary>
    /// Straight world-space distance, used both as the step cost and as the estimate to the end.
    /// </summary>
    private float getDistanceNodes(WayNode a, WayNode b) {
        Vector3 disVect = a.trans.position - b.trans.position;
        return disVect.magnitude;
    }
}
