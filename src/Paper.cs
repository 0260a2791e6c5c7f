/*
 * Renders a sprite region as a procedurally built mesh and lets the player cut it, either by
 * nicking its top or bottom edge or by splitting it horizontally into two child Paper objects.
 * Each frame a root paper (one without parentPaper) reads a cut position from GameController and
 * calls the positional Cut. If the paper has been split, that call forwards to its children.
 * Otherwise it picks a side and records it through the side Cut, which rebuilds the mesh. A split
 * creates a lower child at index 0 and an upper child at index 1 and cuts both at once on their
 * shared edge; when every live child reports a full-width cut, the parent releases them through
 * ProcessCutThrough or hinges them through ProcessJoint and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Paper : MonoBehaviour {
    /// <summary>
    /// Width and height in local units; BuildMesh centres the mesh on the transform, so the paper
    /// spans -size/2 to size/2.
    /// </summary>
    public Vector3 size = new Vector3(1,1,1);
    /// <summary>
    /// Lower-left and upper-right corners of the texture region in normalised texture coordinates;
    /// AddSquare interpolates between them, and a split hands each child a slice of this range.
    /// </summary>
    public Vector2 uv0 = new Vector2(0,0);
    public Vector2 uv1 = new Vector2(1,1);
    [ContextMenu("Init")]
    void Init () {
        // Editor context-menu entry: takes the UV rectangle from the sprite, keeps the current
        // size and rebuilds with both edges marked separated.
        GetUv ();
        Init (size, uv0, uv1, true, true);
    }
    [ContextMenu("InitAutoSize %g")]
    void InitAutoSizee () {
        // Derives the size from the sprite's pixel rectangle divided by 100; the two-argument
        // constructor leaves z at 0.
        size = new Vector3 (sprite.textureRect.width / 100, sprite.textureRect.height / 100);
        GetUv ();
        Init (size, uv0, uv1, true, true);
    }
    /// <summary>
    /// Resets all cut state and rebuilds the mesh for the given size and texture slice, so calling
    /// it on a paper that was already cut clears those cuts. A splitting parent calls it on each
    /// fresh child right after Instantiate, which sets inited before the child's Start runs, so
    /// Start does not overwrite the slice with the full sprite rectangle.
    /// </summary>
    public void Init(Vector3 size, Vector2 uv0, Vector2 uv1, bool topSeparated = true, bool bottomSeparated = true) {
        cuts = new Dictionary<Paper.CutPos, float>();
        cutsParallel = new Dictionary<CutPos, float>();
        childPaper = new List<Paper>();
        // A property block sets the texture per renderer, so split children can share the parent's
        // material while still drawing this paper's sprite.
        MaterialPropertyBlock prop = new MaterialPropertyBlock();
        prop.SetTexture("_MainTex", sprite.texture);
        GetComponent<MeshRenderer>().SetPropertyBlock(prop);
        inited = true;
        this.size = size;
        this.uv0 = uv0;
        this.uv1 = uv1;
        this.topSeparated = topSeparated;
        this.bottomSeparated = bottomSeparated;
        // Every box collider in the hierarchy is matched to the full paper size except the one on
        // dropGo, which keeps its own shape.
        foreach (var col in GetComponentsInChildren<BoxCollider2D>())
        {
            if (col.gameObject != dropGo)
            {
                col.size = new Vector2(size.x, size.y);
            }
        }
        BuildMesh ();
    }
    public Sprite sprite;
    /// <summary>
    /// When set, a split does not separate the pieces; the two halves stay linked by a hinge in
    /// ProcessJoint and cannot be split again.
    /// </summary>
    public bool useJoint;
    public bool isUpperFix; // 决定哪片飞出去
    public bool dropAll; // 决定哪片飞出去

    public class CutData {
        public CutPos cutPos;
        public float length;
    }
    //构建mesh相关
    const float CutWidth = 0.2f;
    /// <summary>
    /// Default blade length passed by Update, also the margin by which a touch may fall outside the
    /// width, and the slack that lets a jointed paper hinge before being cut across.
    /// </summary>
    const float CutLength = 3f;
    /// <summary>
    /// Per side, how far the cut reaches inward from that side's edge, clamped to size.x; BuildMesh
    /// draws a cut side only when its key is present.
    /// </summary>
    Dictionary<CutPos, float> cuts;
    /// <summary>
    /// Per side, the x at which the lowered strip along the edge ends, measured from the same edge;
    /// each new cut moves it forward by a random amount.
    /// </summary>
    Dictionary<CutPos, float> cutsParallel;
    /// <summary>
    /// Filled only by a split: index 0 is the lower piece, index 1 the upper one.
    /// </summary>
    List<Paper> childPaper;
    /// <summary>
    /// Set on split children; while it is non-null, Update ignores input, so children are cut only
    /// through their parent's recursive Cut.
    /// </summary>
    Paper parentPaper;
    public bool HasBeenCut {private set ;get;}
    bool inited;
    /// <summary>
    /// Once a side is cut across its whole width, BuildMesh moves that edge's uncut stretch to a
    /// different height; see y3 there.
    /// </summary>
    bool topSeparated = false;
    bool bottomSeparated = false;
    /// <summary>
    /// Chooses which half of the width may start a split (positive right, negative left, zero
    /// either) and, in ProcessJoint, which top corner the hinge uses.
    /// </summary>
    public float fixedDirection;
    public GameObject preferedPrefab;
    public GameObject preferedPrefabUpper;
    public GameObject preferedPrefabLower;
    public bool setJointX;
    public float jointX;
    public bool dontReduceCollider;
    public bool hitFloorFreeze;
    /// <summary>
    /// Released when the paper is cut through: it is reparented, made dynamic and has its collider
    /// enabled; until then Awake keeps its collider off.
    /// </summary>
    public GameObject dropGo;
    public bool rememberDropGoPos;
    public bool DontAddForce;

    /// <summary>
    /// With both limits set, touches whose local y lies outside the limits' local y range are
    /// ignored, and after a split every further touch is snapped to the split's y.
    /// </summary>
    public Transform cutLimitUp;
    public Transform cutLimitDown;
    public bool alwaysCutThrough;
    /// <summary>
    /// World y of the last split, reused by the limit check so later strokes run along the same
    /// line.
    /// </summary>
    float lastCutY;
    public bool needBall;

    /// <summary>
    /// Parent for spawned halves and for dropGo when it is released; null puts them at the scene
    /// root.
    /// </summary>
    public Transform keepParent;
    Vector3 dropGoPos;
    Quaternion dropGoRot;
    /// <summary>
    /// Allocates the cut collections before Start so an object that was just instantiated can
    /// already be initialised and cut, and keeps dropGo out of physics until release.
    /// </summary>
    void Awake () {
        cuts = new Dictionary<CutPos, float> ();
        cutsParallel = new Dictionary<CutPos, float> ();
        childPaper = new List<Paper> ();
        if (dropGo != null) dropGo.GetComponent<Collider2D>().enabled = false;
    }

    /// <summary>
    /// Papers placed in the scene get their first Init here; split children were already
    /// initialised by their parent.
    /// </summary>
    void Start () {
        if (!inited) {
            GetUv ();
            Init (size, uv0, uv1, true, true);
            inited = true;
        }
        // The pose of dropGo is captured once here so ProcessCutThrough can put it back there on
        // release.
        if (rememberDropGoPos && dropGo != null)
        {
            dropGoPos = dropGo.transform.position;
            dropGoRot = dropGo.transform.rotation;
        }
    }
    /// <summary>
    /// Converts the sprite's pixel rectangle into 0..1 texture coordinates; for example, a
    /// 64-pixel-wide rect starting at x 128 in a 512-pixel texture gives uv0.x 0.25 and uv1.x
    /// 0.375.
    /// </summary>
    void GetUv () {
        uv0.x = sprite.textureRect.xMin / sprite.texture.width;
        uv1.x = sprite.textureRect.xMax / sprite.texture.width;
        uv0.y = sprite.textureRect.yMin / sprite.texture.height;
        uv1.y = sprite.textureRect.yMax / sprite.texture.height;
    }
    /// <summary>
    /// Finishes a split once both halves are cut across: releases dropGo, unlinks the children,
    /// then either lets pieces fall or hands off to ProcessJoint, and finally destroys this
    /// container object.
    /// </summary>
    void ProcessCutThrough() {
        if (dropGo != null && dropGo.transform.parent != null)
        {
            if (keepParent != null)
            {
                dropGo.transform.parent = keepParent;
            }
            else
            {
                dropGo.transform.parent = null;
            }
            if (rememberDropGoPos)
            {
                dropGo.transform.position = dropGoPos;
                dropGo.transform.rotation = dropGoRot;
            }
            dropGo.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            dropGo.GetComponent<Collider2D>().enabled = true;
            dropGo = null;
        }
        // With parentPaper cleared, each child becomes a root paper that reads cut input itself.
        foreach (var paper in childPaper)
        {
            paper.parentPaper = null;
        }
        if (!useJoint)
        {
            // Unless dropAll is set, the fixed piece (upper if isUpperFix, otherwise lower) is
            // moved to this object's parent so it outlives the Destroy below, and only the other
            // piece falls.
            for(int i = 0; i < 2; i++)
            {
                if (!dropAll)
                {
                    if (isUpperFix && i == 1)
                    {
                        if (childPaper[1] != null && transform != null)
                            childPaper[1].transform.parent = transform.parent;
                        continue;
                    }
                    else if (!isUpperFix && i == 0)
                    {
                        if (childPaper[0] != null && transform != null)
                            childPaper[0].transform.parent = transform.parent;
                        continue;
                    }
                }

                Paper paper = childPaper[i];
                if (paper != null && paper.gameObject != null)
                {
                    // The falling piece loses its collider unless dontReduceCollider is set, and
                    // dropAll disables it in either case.
                    if (!dontReduceCollider || dropAll)
                    {
                        paper.GetComponent<Collider2D>().enabled = false;
                    }
                    paper.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                    if (!DontAddForce)
                    {
                        // A random push plus a second push at a random point within the piece
                        // gives each fall its own drift and spin; the upward components are never
                        // negative.
                        paper.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-100f,100f), Random.Range(0f, 100f)));
                        paper.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(Random.Range(-100f,100f), Random.Range(0f, 100f)), paper.transform.TransformPoint(
                            new Vector3(Random.Range(-paper.size.x / 2, paper.size.x / 2), Random.Range(-paper.size.y / 2, paper.size.y / 2))));
                    }
                    // Draws the falling piece one sorting order above this paper so it passes in
                    // front.
                    paper.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder + 1;
                    paper.cutEnable = false;
                }
            }
        } else {
            ProcessJoint();
        }
        Destroy (gameObject);
    }
    /// <summary>
    /// Hinges the two halves at a top corner of the lower piece instead of separating them. The
    /// piece that is not fixed becomes dynamic with heavy angular drag and is pushed sideways with
    /// a force of 5000, so it swings around the hinge. Both halves stop accepting cuts, and this
    /// container is destroyed.
    /// </summary>
    void ProcessJoint() {
        if (isUpperFix) {
            childPaper[0].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            childPaper[0].GetComponent<Rigidbody2D>().angularDrag = 7;
        } else {
            childPaper[1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            childPaper[1].GetComponent<Rigidbody2D>().angularDrag = 7;
        }
        // The joint lives on the lower piece and connects to the upper piece's body; collision
        // between the two stays enabled.
        HingeJoint2D hingeJoint2D = childPaper[0].gameObject.AddComponent<HingeJoint2D>();
        hingeJoint2D.connectedBody = childPaper[1].GetComponent<Rigidbody2D>();
        hingeJoint2D.autoConfigureConnectedAnchor = true;
        hingeJoint2D.enableCollision = true;
        // The anchor goes on the lower piece's top-right corner when that piece was cut from the
        // top-left and fixedDirection is 0, or whenever fixedDirection is -1, and the moving piece
        // is pushed right; otherwise the top-left corner is used and the push goes left. With
        // setJointX the anchor x becomes size.x times jointX, e.g. 0.25 on a 4-wide piece gives x
        // 1.
        if ((childPaper[0].cuts.ContainsKey (CutPos.TopLeft) && fixedDirection == 0) || fixedDirection == -1) {
            float jointX = childPaper[0].size.x / 2;
            if (setJointX)
            {
                jointX = childPaper[0].size.x * this.jointX;
            }
            hingeJoint2D.anchor = new Vector2(jointX, childPaper[0].size.y / 2);
            //往右飞
            childPaper[isUpperFix ? 0 : 1].GetComponent<Rigidbody2D>().AddForce(Vector2.right * 5000);
        } else {
            float jointX = -childPaper[0].size.x / 2;
            if (setJointX)
            {
                jointX = childPaper[0].size.x * this.jointX;
            }
            hingeJoint2D.anchor = new Vector2(jointX, childPaper[0].size.y / 2);
            childPaper[isUpperFix ? 0 : 1].GetComponent<Rigidbody2D>().AddForce(Vector2.left * 5000);
            //往左飞
        }
        childPaper[0].cutEnable = false;
        childPaper[1].cutEnable = false;
        Destroy (gameObject);
    }
    public float lastCutLength;
    //返回实际剪断的宽度
    public float Cut (Vector3 pos, float length, int depth = 0) {
        // Returns how far the cut reached along the paper, or 0 when the touch misses or is
        // refused. Depth counts recursion through split children; past 10 the call gives up.
        if (depth > 10) {
            Debug.LogError("Cut depth " + depth);
            return 0f;
        }
        if (cutLimitUp != null && cutLimitDown != null)
        {
            Vector3 localPos = transform.InverseTransformPoint(pos);
            if (localPos.y < cutLimitDown.localPosition.y || localPos.y > cutLimitUp.localPosition.y)
            {
                return 0;
            }
            // Once split, the touch's y is replaced by the split line's y, so the children always
            // receive the cut on their shared edge.
            if (childPaper.Count > 0)
            {
                pos.y = lastCutY;
            }
        }
        if(!cutEnable) return 0f;
        // Cleared so the particles and collider shrinking below react only to length added by this
        // call.
        addLength = 0;
        if (childPaper.Count > 0) {
            float headCutLength = size.x;
            bool hasCut = false;
            // The result is the smallest reach among live children, starting from size.x, so it
            // stays at size.x only if every child reports at least the full width; null children
            // are skipped.
            foreach (var paper in childPaper)
            {
                if (paper != null && paper.gameObject != null)
                {
                    headCutLength = Mathf.Min(headCutLength, paper.Cut(pos, length, depth + 1));
                }
            }
            // Reaching the full width means both halves are cut across, e.g. a requested reach of
            // 4.5 on a 4-wide paper.
            if (headCutLength >= size.x)
            {
                hasCut = true;
            }
            if (hasCut)
            {
                ProcessCutThrough();
            }
            //useJoint可以剪最底下一块带动其他所有
            else if (useJoint && headCutLength >= size.x - CutLength)
            {
                // A jointed paper hinges as soon as every child's reach is within CutLength of the
                // full width; with size.x 4 and CutLength 3, a reach of 1 is enough.
                ProcessJoint();
            }
            return headCutLength;
        } else {
            // Leaf paper: the touch is moved into a frame whose origin is the bottom-left corner,
            // so x runs 0..size.x and y runs 0..size.y.
            Vector3 localPos = transform.InverseTransformPoint (pos);
            float cutLength = 0;
            localPos += size / 2;
            // The touch may lie up to half a blade length beyond either side, and up to 0.4 units
            // above or below.
            if (localPos.x < -CutLength / 2  || localPos.x > size.x + CutLength / 2) {
                return 0;
            }
            //看点按的有多准
            if (localPos.y < -0.4 || localPos.y > size.y + 0.4) {
                return 0;
            }

            // A paper whose cutLevel exceeds the player's, or that needs the ball while it is not
            // ready, refuses the cut. The message is shown only in the level case, and a stretch,
            // squash and restore tween lasting 0.8 s in total plays before 0 is returned.
            if (cutLevel > GameController.Instance.player.cutLevel || (needBall && !GameController.Instance.littleBallOk))
            {
                if (cutLevel > GameController.Instance.player.cutLevel)
                    GameController.Instance.ShowMsg("需要更高等级的剪刀哦！");
                GameController.Instance.PlaySFX(GameController.Instance.clips.clipNeedLevel);
                transform.DOScale(new Vector3(1, 1.5f, 1), 0.3f).OnComplete(() =>
                {
                    transform.DOScale(new Vector3(1.3f, 0.8f, 1), 0.3f).OnComplete(() =>
                    {
                        transform.DOScale(new Vector3(1, 1, 1), 0.2f);
                    });
                });
                return 0;
            }

            if (localPos.y > -0.4f && localPos.y < size.y + 0.4f) {
                // Within 0.4 of the top edge the cut goes on the top. An existing top cut keeps
                // its side; otherwise the half of the width decides. The reach runs from that
                // side's edge to half a blade past the touch, e.g. touch x 1 with length 3 gives a
                // top-left reach of 2.5.
                if (localPos.y > size.y - 0.4f) {
                    if (cuts.ContainsKey (CutPos.TopLeft)) {
                        cutLength = Cut (CutPos.TopLeft, localPos.x + length / 2);
                    } else if (cuts.ContainsKey (CutPos.TopRight)) {
                        cutLength = Cut (CutPos.TopRight, size.x - localPos.x + length / 2);
                    } else {
                        if (localPos.x < size.x / 2) {
                            cutLength = Cut (CutPos.TopLeft, localPos.x + length / 2);
                        } else if(localPos.x >= size.x / 2){
                            cutLength = Cut (CutPos.TopRight, size.x - localPos.x + length / 2);
                        }
                    }
                } else {
                    // Near the bottom edge, or anywhere on a paper no taller than 0.8 (so such a
                    // paper is never split), the same choice is made for the bottom.
                    if (localPos.y < 0.4f || size.y <= 0.8f) {
                        if (cuts.ContainsKey (CutPos.BottomLeft)) {
                            cutLength = Cut (CutPos.BottomLeft, localPos.x + length / 2);
                        } else if (cuts.ContainsKey (CutPos.BottomRight)) {
                            cutLength = Cut (CutPos.BottomRight, size.x - localPos.x + length / 2);
                        } else {
                            if (localPos.x < size.x / 2) {
                                cutLength = Cut (CutPos.BottomLeft, localPos.x + length / 2);
                            } else if(localPos.x >= size.x / 2) {
                                cutLength = Cut (CutPos.BottomRight, size.x - localPos.x + length / 2);
                            }
                        }
                    } else {
                        // Anywhere else the touch splits the paper along its y, but only on the
                        // half allowed by fixedDirection: the right half when it is positive, the
                        // left half when negative, either half when 0, since && binds tighter than
                        // ||.
                        if (fixedDirection >= 0 && localPos.x > size.x / 2 || fixedDirection <= 0 && localPos.x < size.x / 2) {
                            if (separatable) {
                                GameObject go;
                                if (preferedPrefab != null)
                                {
                                    go = preferedPrefab;
                                }
                                else
                                {
                                    go = (GameObject)Resources.Load("Prefabs/Paper");
                                }
                                lastCutY = pos.y;

                                // Heights of the lower and upper pieces in world y, measured from
                                // the paper's edges; e.g. a 2-tall paper centred at y 5 and cut at
                                // y 4.5 gives 0.5 and 1.5.
                                float height1 = pos.y - ((transform.position.y) - size.y / 2);
                                float height2 = (transform.position.y + size.y / 2) - pos.y;

                                if (height1 > 0 && height2 > 0) {
                                    for(int i=0;i<2;i++) {
                                        // The lower piece may use preferedPrefabLower and the
                                        // upper piece preferedPrefabUpper; go is not reset between
                                        // passes, so with only the lower prefab set, the upper
                                        // piece uses it too.
                                        if (i == 0 && preferedPrefabLower != null)
                                        {
                                            go = preferedPrefabLower;
                                        }else if (i == 1 && preferedPrefabUpper != null)
                                        {
                                            go = preferedPrefabUpper;
                                        }
                                        var subGo = Instantiate (go, keepParent);
                                        subGo.GetComponent<Paper> ().parentPaper = this;
                                        childPaper.Add(subGo.GetComponent<Paper>());
                                        subGo.GetComponent<Collider2D>().sharedMaterial = GetComponent<Collider2D>().sharedMaterial;
                                        subGo.GetComponent<Paper>().sprite = sprite;
                                        subGo.GetComponent<Collider2D>().isTrigger = GetComponent<Collider2D>().isTrigger;
                                        subGo.GetComponent<Rigidbody2D>().bodyType = GetComponent<Rigidbody2D>().bodyType;
                                        subGo.GetComponent<Collider2D>().enabled = GetComponent<Collider2D>().enabled;
                                        subGo.transform.rotation = transform.rotation;
                                        // Cut limits are cleared so the halves accept touches at
                                        // any height.
                                        subGo.GetComponent<Paper>().cutLimitUp = null;
                                        subGo.GetComponent<Paper>().cutLimitDown =null;
                                        // Unless the parent is a trigger or dontReduceCollider is
                                        // set, the halves start without collision.
                                        if (!dontReduceCollider && !GetComponent<Collider2D>().isTrigger)
                                        {
                                            subGo.GetComponent<Collider2D>().enabled = false;
                                        }
                                        subGo.GetComponent<Paper>().keepParent = keepParent;
                                    }

                                    // Roles pass down: with dropAll both halves drop; with
                                    // isUpperFix the lower half drops and the upper half inherits
                                    // isUpperFix; otherwise the upper half drops. Jointed halves
                                    // instead lose the ability to split again.
                                    if (!useJoint)
                                    {
                                        if (dropAll)
                                        {
                                            childPaper[0].dropAll = true;
                                            childPaper[1].dropAll = true;
                                        }
                                        else 
                                        if (isUpperFix)
                                        {
                                            childPaper[0].dropAll = true;
                                            childPaper[1].isUpperFix = true;
                                        }
                                        else
                                        {
                                            childPaper[1].dropAll = true;
                                        }
                                    }
                                    else
                                    {
                                        childPaper[0].separatable = false;
                                        childPaper[1].separatable = false;
                                    }
                                    // This paper stays only as an invisible container without a
                                    // collider for the two halves.
                                    GetComponent<MeshRenderer>().enabled = false;
                                    GetComponent<Collider2D>().enabled = false;
                                    childPaper[0].transform.position = transform.position + new Vector3(0, -size.y / 2 + height1 / 2);
                                    childPaper[1].transform.position = transform.position + new Vector3(0, -size.y / 2 + height1 + height2 / 2);
                                    childPaper[0].GetComponent<MeshRenderer>().sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
                                    childPaper[1].GetComponent<MeshRenderer>().sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
                                    // The texture slice is divided in proportion to the heights:
                                    // with uv y 0..1, size.y 2 and height1 0.5, the boundary is
                                    // 0.25. Each half is cut at once at the same touch, so the
                                    // lower one gets a top cut and the upper one a bottom cut; the
                                    // reported length is the upper one's.
                                    childPaper[0].Init(new Vector3(size.x, height1),uv0,new Vector2(uv1.x,uv0.y + (uv1.y - uv0.y) * height1 / size.y ), false, true);
                                    cutLength = childPaper[0].Cut(pos, length, depth + 1);
                                    childPaper[1].Init(new Vector3(size.x, height2), new Vector2(uv0.x,uv0.y + (uv1.y - uv0.y) * height1 / size.y), uv1, false, true);
                                    cutLength = childPaper[1].Cut(pos, length, depth + 1);
                                    // Papers with alwaysCutThrough separate at once instead of
                                    // waiting for both halves to be cut across.
                                    if (alwaysCutThrough)
                                        ProcessCutThrough();
                                } else {
                                    // A split on or beyond an edge would give a piece without
                                    // positive height, so nothing is created.
                                    Debug.LogError("Hey cut zero");
                                    cutLength = 0;
                                }
                            } else {
                                cutLength = 0;
                            }
                        }
                    }
                }
                if (addLength > 0) {
                    //这是残留划痕粒子特效
                    if (currentCutPos == CutPos.TopLeft) {
                        // Particles are spawned every 1.5 units in world x along the new stretch,
                        // at the touch's y, for top cuts only: leftward of the touch for a
                        // top-left cut, rightward for a top-right cut.
                        for (float x = pos.x - addLength; x <= pos.x; x += 1.5f) {
                            GameObject particle = Instantiate ((GameObject)Resources.Load ("Prefabs/CutParticle"));
                            particle.transform.position = new Vector3 (x, pos.y);
                        }
                    } else if (currentCutPos == CutPos.TopRight) {
                        for (float x = pos.x; x <= pos.x + addLength; x += 1.5f) {
                            GameObject particle = Instantiate ((GameObject)Resources.Load ("Prefabs/CutParticle"));
                            particle.transform.position = new Vector3 (x, pos.y);
                        }
                    }
                    // Non-trigger box colliders other than dropGo's shrink to the uncut width and
                    // shift away from the cut side. With size.x 4 and a left reach of 2.5, the
                    // width is 1.5 and the offset 1.25, covering local x 0.5..2; for a cut from
                    // the right, the offset is -1.25.
                    if (!dontReduceCollider)
                    {
                        foreach (var boxCollider in GetComponentsInChildren<BoxCollider2D>())
                        {
                            if (boxCollider != null && !boxCollider.isTrigger && boxCollider.gameObject != dropGo)
                            {
                                if (currentCutPos == CutPos.TopLeft || currentCutPos == CutPos.BottomLeft)
                                {
                                    boxCollider.size = new Vector2(size.x - totalLenght, boxCollider.size.y);
                                    boxCollider.offset = new Vector2(totalLenght + (size.x - totalLenght) / 2 - size.x / 2, boxCollider.offset.y);
                                }else
                                if (currentCutPos == CutPos.TopRight || currentCutPos == CutPos.BottomRight)
                                {
                                    boxCollider.size = new Vector2(size.x - totalLenght, boxCollider.size.y);
                                    boxCollider.offset = new Vector2((size.x - totalLenght) / 2 - size.x / 2, boxCollider.offset.y);
                                }
                            }
                        }
                    }
                }

                return cutLength;
            }   else {
                return 0f;
            }
        }
    }

    public enum CutPos {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
    /// <summary>
    /// Cleared on pieces that fell or were hinged, so they ignore further cuts.
    /// </summary>
    public bool cutEnable = true; //是否可裁剪
    /// <summary>
    /// Cleared on jointed halves, so they can only be cut across, not split.
    /// </summary>
    bool separatable = true; //能否分成两个碎片
    public int cutLevel = 1;
    float addLength; //这次裁剪增加了多长
    /// <summary>
    /// Side of the latest side cut, read by the particle and collider code.
    /// </summary>
    CutPos currentCutPos;
    /// <summary>
    /// Requested reach of the latest side cut before clamping; used to shrink colliders.
    /// </summary>
    float totalLenght;

    //切掉的宽度
    public float Cut (CutPos cutPos, float length) {
        // Records a cut on one side and rebuilds the mesh. It returns the requested length before
        // clamping, so the caller sees a reach beyond the width as a full cut.
        float initLength = length;//长度做变量，防止超出
        totalLenght = length;
        float topStart = 0;
        // The lowered strip continues from where the previous cut's strip ended.
        if (cutsParallel.ContainsKey(cutPos)) {
            topStart = cutsParallel[cutPos];
        }
        // addLength is the growth over the stored reach; a shorter stroke makes it zero or
        // negative, so no effects follow.
        if (cuts.ContainsKey (cutPos)) {
            addLength = length - cuts[cutPos];
        } else {
            addLength = length;
        }
        currentCutPos = cutPos;
        // A reach past the width is clamped and marks that edge as separated.
        if (length > size.x) {
            length = size.x;
            if ((cutPos == CutPos.TopLeft || cutPos == CutPos.TopRight)) {
                topSeparated = true;
            }
            if ((cutPos == CutPos.BottomLeft || cutPos == CutPos.BottomRight)) {
                bottomSeparated = true;
            }
        }

        // The strip ends at a random x between its previous end and 80% of the reach, with the
        // upper bound at least 0.05 past the previous end; e.g. a first reach of 2.5 gives an end
        // between 0 and 2.
        float topEnd = Random.Range (topStart, Mathf.Max (topStart + 0.05f, length * 0.8f));
        cutsParallel[cutPos] = topEnd;
        cuts [cutPos] = length;
        BuildMesh();

        return initLength;
    }

    /// <summary>
    /// Builds a new mesh in normalised 0..1 coordinates, drawing the top half (y 0.5..1) and bottom
    /// half (y 0..0.5) separately, each as one quad when uncut or three quads when cut. On a cut
    /// side the edge is moved inward by CutWidth up to the strip end, slopes between the strip end
    /// and the reach, and sits at y3 beyond the reach.
    /// </summary>
    void BuildMesh () {
        MeshFilter meshFilter = GetComponent<MeshFilter> ();
        meshFilter.sharedMesh = new Mesh ();
        Mesh mesh = meshFilter.sharedMesh;
        triangles = new List<int> ();
        vertices = new List<Vector3> ();
        uvs = new List<Vector2> ();
        //从左上到右下
        if (cuts.ContainsKey (CutPos.TopLeft)) {
            // y3 insets the edge by 0.1 world units when the top is separated. E.g. size (4,2),
            // top-left reach 2.5, strip end 1: x 0..0.25 sits at y 0.9, slopes up to x 0.625, then
            // runs at y3 (0.95 if separated, else 1) to the right edge.
            float y3 = topSeparated ? 1 - 0.5f / 5 / size.y : 1;
            float xStart = cutsParallel[CutPos.TopLeft];
            float xEnd = cuts[CutPos.TopLeft];
            AddSquare (0, 0.5f, 0, 1 - CutWidth / size.y, xStart / size.x, 1 - CutWidth / size.y, xStart / size.x, 0.5f);
            AddSquare (xStart / size.x, 0.5f, xStart / size.x, 1 - CutWidth / size.y, xEnd / size.x, y3, xEnd / size.x, 0.5f);
            AddSquare (xEnd / size.x, 0.5f, xEnd / size.x, y3, 1, y3, 1, 0.5f);
        } else if (cuts.ContainsKey (CutPos.TopRight)) {
            float y3 = topSeparated ? 1 - 0.5f / 5 / size.y : 1;
            float xStart = cutsParallel[CutPos.TopRight];
            float xEnd = cuts[CutPos.TopRight];
            // Top-right mirrors this, measuring from x = 1.
            AddSquare (0, 0.5f, 0, y3, 1 - xEnd / size.x, y3, 1 - xEnd / size.x, 0.5f);
            AddSquare (1 - xEnd / size.x, 0.5f, 1 - xEnd / size.x, y3, 1 - xStart / size.x, 1 - CutWidth / size.y, 1 - xStart / size.x, 0.5f);
            AddSquare (1 - xStart / size.x, 0.5f, 1 - xStart / size.x, 1 - CutWidth / size.y, 1, 1 - CutWidth / size.y, 1, 0.5f);
        } else {
            AddSquare (0, 0.5f, 0, 1, 1, 1, 1, 0.5f);
        }
        if (cuts.ContainsKey (CutPos.BottomLeft)) {
            // The bottom mirrors the top, but y3 is the plain edge 0 when separated and 0.1 world
            // units above it otherwise.
            float y3 = bottomSeparated ? 0 : 0.5f / 5 / size.y;
            float xStart = cutsParallel[CutPos.BottomLeft];
            float xEnd = cuts[CutPos.BottomLeft];
            AddSquare (0, CutWidth / size.y, 0, 0.5f, xStart / size.x, 0.5f, xStart / size.x, CutWidth / size.y);
            AddSquare (xStart / size.x, CutWidth / size.y, xStart / size.x, 0.5f, xEnd / size.x, 0.5f, xEnd / size.x, y3);
            AddSquare (xEnd / size.x, y3, xEnd / size.x, 0.5f, 1, 0.5f, 1, y3);
        } else if (cuts.ContainsKey (CutPos.BottomRight)) {
            float y3 = bottomSeparated ? 0 : 0.5f / 5 / size.y;
            float xStart = cutsParallel[CutPos.BottomRight];
            float xEnd = cuts[CutPos.BottomRight];
            AddSquare (0, y3, 0, 0.5f, 1 - xEnd / size.x, 0.5f, 1 - xEnd / size.x, y3);
            AddSquare (1 - xEnd / size.x, y3, 1 - xEnd / size.x, 0.5f, 1 - xStart / size.x, 0.5f, 1 - xStart / size.x, CutWidth / size.y);
            AddSquare (1 - xStart / size.x, CutWidth / size.y, 1 - xStart / size.x, 0.5f, 1, 0.5f, 1, CutWidth / size.y);
        } else {
            AddSquare (0, 0, 0, 0.5f, 1, 0.5f, 1, 0);
        }
        //offset
        for (int i = 0; i < vertices.Count; i++) {
            // Shifts the vertices so the mesh is centred on the pivot, matching the box colliders
            // set in Init.
            vertices[i] = vertices[i] - size / 2;
        }
        mesh.Clear ();
        mesh.SetVertices (vertices);
        mesh.SetUVs (0, uvs);
        mesh.SetTriangles (triangles, 0);
    }

    List<int> triangles;
    List<Vector3> vertices;
    List<Vector2> uvs;

    /// <summary>
    /// Appends one quad given as four normalised (x, y) corners in the order bottom-left, top-left,
    /// top-right, bottom-right; positions scale by size, and UVs map into the uv0..uv1 slice. The
    /// triangles (0,1,2) and (0,2,3) wind clockwise as seen from the camera, which Unity treats as
    /// front-facing.
    /// </summary>
    void AddSquare (params float[] points) {
        int start = uvs.Count;
        for (int i = 0; i < points.Length; i += 2) {
            uvs.Add (new Vector2 (uv0.x + points[i] * (uv1.x - uv0.x), uv0.y + points[i + 1] * (uv1.y - uv0.y)));
            vertices.Add (new Vector3 (points[i] * size.x, points[i + 1] * size.y));
        }
        triangles.Add (start);
        triangles.Add (start + 1);
        triangles.Add (start + 2);
        triangles.Add (start + 0);
        triangles.Add (start + 2);
        triangles.Add (start + 3);
    }
    /// <summary>
    /// Only root papers read input; on each frame the global cut flag is set, the paper is cut with
    /// the default blade length at the global position.
    /// </summary>
    void Update () {
        if (parentPaper != null) {
            return;
        }

        // Pieces that fall below y -100 are removed.
        if (transform.position.y < -100) {
            Destroy (gameObject);
        }

        if (GameController.Instance.cut) {
            Vector3 cutPos = GameController.Instance.cutPos;
            if (Cut(cutPos, CutLength) > 0)
            {
                HasBeenCut = true;
            }
        }
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        //隐形墙壁
        if (hitFloorFreeze && collision.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
        {
            // When hitFloorFreeze is set, hitting the Floor layer freezes the piece in place.
            GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        }
    }
}
