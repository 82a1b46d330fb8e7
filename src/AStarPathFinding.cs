/*
 * Finds a path between two terrain cells in three tiers. init picks the end cell and, when the
 * Manhattan distance exceeds 15 cells, may pick a road entry and a road end node. pathFinding then
 * tries a straight line; failing that it runs an A* search over the road graph and then a grid A*
 * to the end, or a plain grid A*. generatepath walks the resulting father chain into a list of
 * points. init must run before pathFinding, and pathFinding before generatepath; the road graph,
 * the exact end position and the road flag are static, so every instance shares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/** A星寻路算法实现*/
public class AStarPathFinding
{
    /// <summary>
    /// Pooled node at the start cell; generatepath stops when it reaches a node with these
    /// coordinates.
    /// </summary>
    public ANode mStartNode = null;
    /// <summary>
    /// Reusable road node at the start cell; init relinks it on every call to the road nodes
    /// nearest the start.
    /// </summary>
    private RoadNode mRoadStartNode = new RoadNode();
    /// <summary>
    /// The road node nearest the target, where the road search ends and the grid search resumes;
    /// null when no road node qualifies.
    /// </summary>
    private RoadNode mRoadEndNode = null;
    /// <summary>
    /// First open cell found walking from the target back toward the start or the road end node;
    /// its father chain is the finished path.
    /// </summary>
    public ANode mEndNode = null;
    /// <summary>
    /// Neighbour offsets filled by init: indices 0 to 3 are straight moves (-1,0), (0,1), (1,0),
    /// (0,-1), and 4 to 7 are diagonals; calculatePath reads them, so init must run first.
    /// </summary>
    public int[] mdx = new int[8];
    public int[] mdy = new int[8];
    /// <summary>
    /// Open and closed lists shared by both searches; each search empties them through clear before
    /// seeding.
    /// </summary>
    private List<ANode> mOpenList = new List<ANode>();
    private List<ANode> mCloseList = new List<ANode>();
    private List<ANode> mTempList = new List<ANode>();

    /// <summary>
    /// Exact end position used by generatepath; init sets it to the requested float end, and
    /// getTargetNode moves it when the target cell is blocked.
    /// </summary>
    private static Vector2 endNodePos = Vector2.zero;

    /// <summary>
    /// Road segments read from the XML, stored as (x1, y1, x2, y2) and returned to Vector4Pool on
    /// reload.
    /// </summary>
    public static List<Vector4> mLines = new List<Vector4>();

    /// <summary>
    /// Road nodes keyed by y times map width plus x, so segments that share an endpoint share one
    /// node; with width 512, cell (3, 2) has key 1027.
    /// </summary>
    private static Dictionary<int, RoadNode> mRoadData = new Dictionary<int, RoadNode>();
    private static List<RoadNode> mTempRoadList = new List<RoadNode>();

    // 记录网格坐标和mesh对象
    public static Dictionary<string, Mesh> mGridMeshDic = new Dictionary<string, Mesh>();

    /// <summary>
    /// Orders by f descending, so after sorting the lowest-f node is last and the searches can pop
    /// it from the end of the list.
    /// </summary>
    private static int nodeCompare(ANode a, ANode b)
    {
        return b.mf - a.mf;
    }

    /// <summary>
    /// Orders road nodes by g ascending, nearest to the start first.
    /// </summary>
    private static int roadNodeCompare(RoadNode a, RoadNode b)
    {
        return a.mg - b.mg;
    }
    
    /// <summary>
    /// Rebuilds the road graph. Old lines and nodes go back to their pools; then, unless the XML is
    /// null, each child's x, y, z, w attributes are read as a segment from (x, y) to (z, w),
    /// truncated to ints, and both ends are linked to each other. A segment listed twice adds its
    /// links twice.
    /// </summary>
    public static void initRoadData(System.Xml.XmlNode vRoadData)
    {
        for (int i = 0; i < mLines.Count; i++)
        {
            Vector4Pool.pushV4(mLines[i]);
        }
        mLines.Clear();
        
        foreach (var kv in mRoadData)
        {
            ANodePool.pushANode(kv.Value);
        }
        mRoadData.Clear();

        if (vRoadData == null) return;

        System.Xml.XmlNodeList list = vRoadData.ChildNodes;
        // Map width in cells, taken from the terrain's x size; this requires baselogic.terrain to
        // be set.
        int mapw = (int)baselogic.terrain.terrainData.size.x;
        foreach (System.Xml.XmlElement node in list)
        {
            int x1 = (int)float.Parse(node.GetAttribute("x"));
            int y1 = (int)float.Parse(node.GetAttribute("y"));
            int x2 = (int)float.Parse(node.GetAttribute("z"));
            int y2 = (int)float.Parse(node.GetAttribute("w"));
            mLines.Add(Vector4Pool.GetV4(x1, y1, x2, y2));
            int startIndex = y1 * mapw + x1;
            int endIndex = y2 * mapw + x2;
            if (!mRoadData.ContainsKey(startIndex))
            {
                RoadNode node1 = ANodePool.GetANode<RoadNode>();
                node1.mX = x1;
                node1.mY = y1;
                mRoadData.Add(startIndex, node1);
            }
            if(!mRoadData.ContainsKey(endIndex))
            {
                RoadNode node2 = ANodePool.GetANode<RoadNode>();
                node2.mX = x2;
                node2.mY = y2;
                mRoadData.Add(endIndex, node2);
            }
            // Links are added both ways so the road search can walk a segment in either direction.
            mRoadData[startIndex].nextList.Add(mRoadData[endIndex]);
            mRoadData[endIndex].nextList.Add(mRoadData[startIndex]);
        }
    }

    // 曼哈顿距离计算
    int judge(int x1, int y1, int x2, int y2)
    {
        // Scores 10 per cell step, matching calculatePath's step costs of 10 and 14; (0,0) to
        // (3,4) scores 70.
        return 10 * (Mathf.Abs(x2 - x1) + Mathf.Abs(y2 - y1));
    }

    // 读取运行时阻挡信息来检查是否被堵塞
    public bool isBlock(int x, int y)
    {
        // Cells outside the terrain count as blocked, as in isRuntimeBlock; with no terrain every
        // cell is open.
        if (x < 0) return true;
        if (y < 0) return true;
        if (baselogic.terrain == null) return false;
        if (x >= (int)baselogic.terrain.terrainData.size.x) return true;
        if (y >= (int)baselogic.terrain.terrainData.size.z) return true;
        // Inside the terrain, the runtime block data decides.
        return baselogic.isRuntimeBlock(x, y);
    }
    
    // 寻路数据初始化，主要是路点寻路会先做部分初始化
    public void init(float vStartX, float vStartY, float vEndX, float vEndY)
    {
        // Kept as floats so the final path point lands on the exact requested position, not only
        // on its cell.
        endNodePos.x = vEndX;
        endNodePos.y = vEndY;

        int x1 = (int)vStartX;
        int y1 = (int)vStartY;
        int x2 = (int)vEndX;
        int y2 = (int)vEndY;

        mdx[0] = mdx[4] = mdx[5] = -1;
        mdx[1] = mdx[3] = 0;
        mdx[2] = mdx[6] = mdx[7] = 1;
        mdy[3] = mdy[4] = mdy[7] = -1;
        mdy[0] = mdy[2] = 0;
        mdy[1] = mdy[5] = mdy[6] = 1;
        // A road node becomes the road end node only when its h is below this bound and its g is
        // below the direct distance, that is, when it lies closer to the start than the target
        // does.
        int minTargetDis = 10000;
        mRoadEndNode = null;
        // mFindRoadNode is static, so each init resets the flag for every instance.
        mFindRoadNode = false;
        mTempRoadList.Clear();
        int distance = judge(x1, y1, x2, y2);
        // 检查目标点和当前点的距离值，超过一定范围之后才开启路网寻路，否则直接走网格寻路
        if (distance > 150)
        {
            // 检查当前点到最近点的所有路网中的阻挡情况，找出可以到达目标点的最近路网点
            foreach (var kv in mRoadData)
            {
                RoadNode node = kv.Value;
                node.mg = judge(x1, y1, node.mX, node.mY);
                node.mh = judge(node.mX, node.mY, x2, y2);
                node.mf = node.mg + node.mh;
                
                if (node.mh < minTargetDis && node.mg < distance)
                {
                    minTargetDis = node.mh;
                    mRoadEndNode = node;
                }
                mTempRoadList.Add(node);
            }

            mTempRoadList.Sort(roadNodeCompare);


            // The five road nodes closest to the start, or fewer if the graph is smaller, become
            // the start's links, so the road search can enter the network at any of them.
            int len = mTempRoadList.Count < 5 ? mTempRoadList.Count : 5;
            mRoadStartNode.mX = x1;
            mRoadStartNode.mY = y1;
            mRoadStartNode.mg = 0;
            mRoadStartNode.mf = mRoadStartNode.mh = distance;
            mRoadStartNode.mFather = null;
            mRoadStartNode.nextList.Clear();
            for (int i = 0; i < len; i++)
            {
                mRoadStartNode.nextList.Add(mTempRoadList[i]);
            }
            mTempRoadList.Clear();
            mRoadStartNode.nextList.Sort(nodeCompare);
            // Road search needs an end road node too; without one the grid search is used.
            if (mRoadStartNode.nextList.Count > 0 && mRoadEndNode != null)
            {
                mFindRoadNode = true;
            }
        }
        
        mStartNode = ANodePool.GetANode<ANode>();
        mStartNode.mX = x1;
        mStartNode.mY = y1;

        // 如果通过路点寻路则根据get到的路点重新设置开始地点坐标和目标地点坐标
        if (mFindRoadNode && mRoadEndNode != null)
        {
            // With road search on, the end cell is found by walking from the target toward the
            // road end node, because the grid leg starts there.
            x1 = mRoadEndNode.mX;
            y1 = mRoadEndNode.mY;
        }

        // The arguments are reversed: the walk begins at the target and moves toward (x1, y1).
        mEndNode = getTargetNode(x2, y2, x1, y1);
    }

    // DDA算法判断目标点是否在开始点的周围，如果不是则找一个离目标点最近的位置
    private ANode getTargetNode(int x1, int y1, int x2, int y2)
    {
        // Steps from the target toward the other point, one unit along the longer axis and a
        // scaled fraction along the shorter, and keeps the first open cell. At i of 0 the target
        // itself is open and endNodePos keeps the requested point; a later hit moves endNodePos to
        // that cell. If every cell is blocked or the points coincide, the target cell is returned.
        ANode ret = ANodePool.GetANode<ANode>();
        ret.mX = x1;
        ret.mY = y1;
        int dx = x2 - x1;
        int dy = y2 - y1;
        int absdx = Mathf.Abs(dx);
        int absdy = Mathf.Abs(dy);
        int max = Mathf.Max(absdx, absdy);
        // Integer division yields the sign: -1, 0 or 1.
        float xi = dx == 0 ? 0 : dx / absdx;
        float yi = dy == 0 ? 0 : dy / absdy;
        // Example: dx 4 and dy 2 give xi 1 and yi 0.5, so the walk visits offsets (0,0), (1,0.5),
        // (2,1), (3,1.5), truncated to cells.
        if (absdx > absdy && absdx != 0)
        {
            yi = yi * absdy / absdx;
        }
        else if (absdy > absdx && absdy != 0)
        {
            xi = xi * absdx / absdy;
        }
        for (int i = 0; i < max; i++)
        {
            int nx = (int)(x1 + i * xi);
            int ny = (int)(y1 + i * yi);
            if (!isBlock(nx, ny))
            {
                ret.mX = nx;
                ret.mY = ny;
                if (i > 0)
                {
                    endNodePos.x = nx;
                    endNodePos.y = ny;
                }
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Tries the straight line first. If it is blocked and road search is on, the road search runs
    /// from the start to the road end node, then a grid search runs from that node to the end;
    /// starting the grid search at the road end node joins the two father chains. Returns false
    /// when a needed search fails.
    /// </summary>
    public bool pathFinding()
    {
        if (calculateDDAPath(mStartNode, mEndNode))
        {
            return true;
        }

        if (mFindRoadNode)
        {
            if (!calculateRoadPath(mRoadStartNode, mRoadEndNode))
            {
                return false;
            }
            return calculatePath(mRoadEndNode, mEndNode);
        }
        else
        {
            return calculatePath(mStartNode, mEndNode);
        }
    }
    // 直接通过DDA算法来进行路径测试
    // 返回false表示不能直线到达目标点，否则可以直线到达目标点
    private bool calculateDDAPath(ANode vStartNode, ANode vEndNode)
    {
        // Equals compares coordinates, so a start on the end cell needs no path.
        if (vStartNode.Equals(vEndNode)) return true;
        // Walks backward from the end to the start, linking each node to the next cell toward the
        // start, so the chain reads from end to start like the A* results.
        ANode prevNode = vEndNode;
        int dx = vEndNode.mX - vStartNode.mX;
        int dy = vEndNode.mY - vStartNode.mY;
        int absdx = Mathf.Abs(dx);
        int absdy = Mathf.Abs(dy);
        int max = Mathf.Max(absdx, absdy);
        float xi = dx == 0 ? 0 : dx / absdx;
        float yi = dy == 0 ? 0 : dy / absdy;
        if (absdx > absdy)
        {
            yi = yi * absdy / absdx;
        }
        else if (absdy > absdx)
        {
            xi = xi * absdx / absdy;
        }
        // Step max lands on the start cell, and its new node matches mStartNode by coordinates,
        // which is where generatepath stops; a blocked cell returns false at once.
        for (int i = 1; i <= max; i++)
        {
            float fx = vEndNode.mX - i * xi;
            float fy = vEndNode.mY - i * yi;
            int intX = (int)fx;
            int intY = (int)fy;
            if (isBlock(intX, intY))
            {
                return false;
            }
            else
            {
                ANode node = ANodePool.GetANode<ANode>();
                node.mX = intX;
                node.mY = intY;
                // The unrounded position is kept so generatepath can emit the exact point on the
                // line rather than the cell coordinates.
                node.mDDAPos.x = fx;
                node.mDDAPos.y = fy;
                prevNode.mFather = node;
                prevNode = node;
            }
        }
        return true;
    }

    //  宽度优先A*路径查找,找不到路径返回false  
    // 设计思想是：让小蚂蚁像爬虫一样，一步一步的用排序方式来探索最近的路径，当有成功路径的时候立即返回
    // ，如果在一定范围内没有找到合适路径则直接返回
    private bool calculatePath(ANode vStartNode, ANode vTargetNode)
    {
        // Grid A*: each round expands the lowest-f open node into its eight neighbours at cost 10
        // straight or 14 diagonal, with h taken from judge.
        vStartNode.mg = 0;
        vStartNode.mh = judge(vStartNode.mX, vStartNode.mY, vTargetNode.mX, vTargetNode.mY);
        vStartNode.mf = vStartNode.mh;

        // Same cell: the target takes the start's father, which keeps a road chain linked when
        // this search starts from the road end node.
        if (vStartNode.mX == vTargetNode.mX && vStartNode.mY == vTargetNode.mY)
        {
            vTargetNode.mFather = vStartNode.mFather;
            return true;
        }
        clear();
        mOpenList.Add(vStartNode);
        ANode currNode;
        int size = 0;
        do
        {
            size = mOpenList.Count;
            if (size == 0)
            {
                return false;
            }
            // The list is sorted by f descending, so its last entry has the lowest f.
            currNode = mOpenList[size - 1];
            mOpenList.RemoveAt(size - 1);

            // On reaching the target, the target node takes the found node's costs and father and
            // replaces it in the chain, so mEndNode itself ends the path.
            if (currNode.mX == vTargetNode.mX && currNode.mY == vTargetNode.mY)
            {
                vTargetNode.mg = currNode.mg;
                vTargetNode.mh = currNode.mh;
                vTargetNode.mf = currNode.mf;
                vTargetNode.mFather = currNode.mFather;
                return true;
            }
            
            for (int i = 0; i < 8; i++)
            {
                int x = currNode.mX + mdx[i];
                int y = currNode.mY + mdy[i];

                if (x < 0 || y < 0)
                {
                    continue;
                }

                if (!isBlock(x, y))
                {
                    int g = 0;
                    // A diagonal step costs 14, about 10 times the square root of 2.
                    if (mdx[i] != 0 && mdy[i] != 0)
                    {
                        g = currNode.mg + 14;
                    }
                    else
                    {
                        g = currNode.mg + 10;
                    }

                    int indexO = mOpenList.Count;
                    // Linear scans look for a node on the same cell; a new node replaces an open
                    // or closed one only when its g is strictly lower, and the old entry is then
                    // removed.
                    for (int o = 0; o < mOpenList.Count; o++)
                    {
                        ANode node = mOpenList[o];
                        if (node.mX == x && node.mY == y)
                        {
                            indexO = o;
                            break;
                        }
                    }
                    if (indexO < mOpenList.Count && mOpenList[indexO].mg <= g)
                    {
                        continue;
                    }

                    int indexC = mCloseList.Count;
                    for (int o = 0; o < mCloseList.Count; o++)
                    {
                        ANode node = mCloseList[o];
                        if (node.mX == x && node.mY == y)
                        {
                            indexC = o;
                            break;
                        }
                    }

                    if (indexC < mCloseList.Count && mCloseList[indexC].mg <= g)
                    {
                        continue;
                    }

                    // Each accepted neighbour gets a fresh pooled node; its father link to
                    // currNode records the route.
                    ANode node1 = ANodePool.GetANode<ANode>();
                    node1.mX = x;
                    node1.mY = y;
                    node1.mFather = currNode;
                    node1.mg = g;
                    node1.mh = judge(x, y, vTargetNode.mX, vTargetNode.mY);
                    node1.mf = node1.mg + node1.mh;
                    
                    if (indexC < mCloseList.Count)
                    {
                        mCloseList.RemoveAt(indexC);
                    }
                    if (indexO < mOpenList.Count)
                    {
                        mOpenList.RemoveAt(indexO);
                    }

                    mOpenList.Add(node1);
                }
            }

            mOpenList.Sort(nodeCompare);

            mCloseList.Add(currNode);

            // Once more than 1000 nodes have been expanded the search gives up, which bounds the
            // work spent on an unreachable target.
            if (mCloseList.Count > 1000)
            {
                return false;
            }
        }
        while (true);
    }

    // 根据DDA结果或者路点结果来生成路径的path
    public void generatepath(ref System.Collections.ArrayList vPath)
    {
        // Walks the father chain from mEndNode and inserts each point at index 0, so the list ends
        // up ordered from start to end. The loop stops on reaching the start cell before inserting
        // it, so that cell is not added.
        ANode node1 = mEndNode;
        ANode node2 = mEndNode.mFather;
        if (node2 == null) node2 = node1;
        // When the end cell differs from the exact end position, that position is inserted first
        // so it ends up last in the list.
        if(node1.mX != endNodePos.x || node1.mY != endNodePos.y)
        {
            vPath.Insert(0, new Vector3(endNodePos.x, 0, endNodePos.y));
        }
        float px = 0;
        float py = 0;
        do
        {
            // A zero mDDAPos means the node did not come from a straight-line walk, so its cell
            // coordinates are used.
            if (node1.mDDAPos.Equals(Vector2.zero))
            {
                px = node1.mX;
                py = node1.mY;
            }
            else
            {
                px = node1.mDDAPos.x;
                py = node1.mDDAPos.y;
            }
            vPath.Insert(0, new Vector3(px, 0, py));

            // Between two road nodes the intermediate points are filled in here, because a road
            // chain holds only the road nodes.
            if(node1 is RoadNode && node2 is RoadNode)
            {
                // When node2 sits on the start cell, the leg from the start to the first road node
                // is not a road segment; a grid search fills it and the walk continues down that
                // chain. If the grid search fails, the path is cleared.
                if (node2 != null && node2.Equals(mStartNode))
                {
                    if (!calculatePath(node2, node1))
                    {
                        vPath.Clear();
                        return;
                    }
                    node2 = node1.mFather;
                }else
                {
                    // Interpolates the points strictly between the two road nodes using the same
                    // stepping as the straight-line walk; each is inserted at the front, so after
                    // the loop they run from node2 toward node1.
                    int dx = node2.mX - node1.mX;
                    int dy = node2.mY - node1.mY;
                    int absdx = Mathf.Abs(dx);
                    int absdy = Mathf.Abs(dy);
                    int max = Mathf.Max(absdx, absdy);
                    float xi = dx == 0 ? 0 : dx / absdx;
                    float yi = dy == 0 ? 0 : dy / absdy;
                    if (absdx > absdy)
                    {
                        yi = yi * absdy / absdx;
                    }
                    else if (absdy > absdx)
                    {
                        xi = xi * absdx / absdy;
                    }
                    for (int m = 1; m < max; m++)
                    {
                        float fx = node1.mX + m * xi;
                        float fy = node1.mY + m * yi;
                        vPath.Insert(0, new Vector3(fx, 0, fy));
                    }
                }
            }
            node1 = node2;
            node2 = node2.mFather;
        }
        while (!node1.Equals(mStartNode) && node2 != null);
    }
    /// <summary>
    /// Set by init when it found both road links from the start and a road end node; static, so
    /// shared by every instance.
    /// </summary>
    private static bool mFindRoadNode = false;
    // 小蚂蚁开始进行路网寻路，找到了路径返回true
    private bool calculateRoadPath(RoadNode vStartNode, RoadNode vTargetNode)
    {
        // Same A* scheme as calculatePath, but over road links, with judge between linked nodes as
        // the step cost. The road nodes themselves go on the lists, so each search overwrites
        // their costs and father links instead of creating new nodes.
        if (vStartNode == null || vTargetNode == null) return false;
        vStartNode.mg = 0;
        vStartNode.mh = judge(vStartNode.mX, vStartNode.mY, vTargetNode.mX, vTargetNode.mY);
        vStartNode.mf = vStartNode.mh;

        // A road end node on a cell that is blocked at runtime fails the search.
        if (isBlock(vTargetNode.mX, vTargetNode.mY))
        {
            return false;
        }
        if (vStartNode.mX == vTargetNode.mX && vStartNode.mY == vTargetNode.mY)
        {
            vTargetNode.mFather = vStartNode.mFather;
            return true;
        }
        clear();
        mOpenList.Add(vStartNode);
        RoadNode currNode;
        int size = 0;
        do
        {
            size = mOpenList.Count;
            if (size == 0)
            {
                return false;
            }
            currNode = mOpenList[size - 1] as RoadNode;
            mOpenList.RemoveAt(size - 1);

            if (currNode.mX == vTargetNode.mX && currNode.mY == vTargetNode.mY)
            {
                vTargetNode.mg = currNode.mg;
                vTargetNode.mh = currNode.mh;
                vTargetNode.mf = currNode.mf;
                vTargetNode.mFather = currNode.mFather;
                return true;
            }

            // 遍历路点，找到可达到目标点的最近的路点
            for (int i = 0; i < currNode.nextList.Count; i++)
            {
                RoadNode nextNode = currNode.nextList[i];
                // Example: stepping from (0,0) to a linked node at (3,4) adds 70 to g.
                int g = currNode.mg + judge(currNode.mX, currNode.mY, nextNode.mX, nextNode.mY);

                int indexO = mOpenList.Count;
                for (int o = 0; o < mOpenList.Count; o++)
                {
                    ANode node = mOpenList[o];
                    if (node.mX == nextNode.mX && node.mY == nextNode.mY)
                    {
                        indexO = o;
                        break;
                    }
                }
                if (indexO < mOpenList.Count && mOpenList[indexO].mg <= g)
                {
                    continue;
                }

                int indexC = mCloseList.Count;
                for (int o = 0; o < mCloseList.Count; o++)
                {
                    ANode node = mCloseList[o];
                    if (node.mX == nextNode.mX && node.mY == nextNode.mY)
                    {
                        indexC = o;
                        break;
                    }
                }

                if (indexC < mCloseList.Count && mCloseList[indexC].mg <= g)
                {
                    continue;
                }

                nextNode.mFather = currNode;
                nextNode.mg = g;
                nextNode.mh = judge(nextNode.mX, nextNode.mY, vTargetNode.mX, vTargetNode.mY);
                nextNode.mf = nextNode.mg + nextNode.mh;

                if (indexC < mCloseList.Count)
                {
                    mCloseList.RemoveAt(indexC);
                }
                if (indexO < mOpenList.Count)
                {
                    mOpenList.RemoveAt(indexO);
                }

                mOpenList.Add(nextNode);
            }

            mOpenList.Sort(nodeCompare);

            mCloseList.Add(currNode);

            if (mCloseList.Count > 1000)
            {
                return false;
            }
        }
        while (true);
    }

    /// <summary>
    /// Pushes road nodes from the road end back toward the start, so popping yields them start
    /// first. The walk stops at the node equal to mRoadStartNode or at the first node without a
    /// father, and neither of those is pushed.
    /// </summary>
    private Stack<ANode> getRoadPath()
    {
        ANode node = mRoadEndNode;
        Stack<ANode> ret = new Stack<ANode>();
        while (!node.Equals(mRoadStartNode) && node.mFather != null)
        {
            ret.Push(node);
            node = node.mFather;
        }
        return ret;
    }

    /// <summary>
    /// Empties the open, closed and temporary lists; both searches call this before seeding.
    /// </summary>
    public void clear()
    {
        mOpenList.Clear();
        mCloseList.Clear();
        mTempList.Clear();
    }
    
    //----------------------
    // 获取一个地块的高度
    public static float getGridHeight(int x, int y)
    {
        // Grid y maps to world z, as in isBlock; the height is sampled from the terrain at that
        // world point.
        return baselogic.terrain.SampleHeight(new Vector3(x, 0, y));
    }
}
