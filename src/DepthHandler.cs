/// <summary>
/// Gives each object a z depth from its height on screen (transform y plus boxTestRect.blPos.y),
/// then adjusts that depth against other boxes it overlaps. Every instance joins a static registry
/// when it is set up. DepthCollide finds overlaps in that registry and keeps two-way touching
/// links. It passes the touching handlers to CalculateCollisions, which may move the object's y and
/// caps the height used for depth, so objects behind or in front keep that order. A forced depth
/// freezes z until StopForcingDepth, and the screen bounds are read once and shared by all
/// instances.
/// </summary>
public class DepthHandler : LightComponentBase {
    /// <summary>
    /// Invoked after each z write made through either SetDepth overload; it is still null while a
    /// constructor runs, so construction never fires it.
    /// </summary>
    public DepthHandler.DepthDelegate OnSetDepth;
    /// <summary>
    /// While true, SetDepth(Vector3) returns without touching z, so only ForceToValue, ForceToFront
    /// or the forcing constructor set depth.
    /// </summary>
    private bool depthForced;
    private CBArea areaTest;
    /// <summary>
    /// Set in CalculateCollisions when this transform's position lies inside a handler it is
    /// behind, or inside a handler flagged hiddenInFront that it is in front of; read by
    /// DetermineVisible.
    /// </summary>
    private bool origoBehindOther;
    /// <summary>
    /// The last handler tested by DetermineOrigoBehindOther; it is recorded even when the
    /// containment test fails and stays set when origoBehindOther returns to false.
    /// </summary>
    private DepthHandler origoBehindHandler;
    private bool transparent;
    /// <summary>
    /// On another handler, this makes being in front of it still count as hidden when this
    /// transform's position lies inside its area.
    /// </summary>
    private bool hiddenInFront;
    /// <summary>
    /// Grounded handlers act as a floor: an object behind one is pushed up to at least its height
    /// plus its collisionThickness.
    /// </summary>
    private bool groundedObject;
    /// <summary>
    /// Tags of handlers that can never set origoBehindOther for this one.
    /// </summary>
    private string[] NeverBehindTags;
    /// <summary>
    /// Gap kept between heights when separating; the shortest constructor uses 0.05.
    /// </summary>
    private float collisionThickness;
    /// <summary>
    /// Filled once, by the first instance set up while both are zero.
    /// </summary>
    private static float screenBottom;
    private static float screenTop;
    /// <summary>
    /// x is the z used at screenTop and y the z used at screenBottom; InFrontOfOtherObject treats
    /// the smaller z as in front.
    /// </summary>
    private UnityEngine.Vector2 Depths = new UnityEngine.Vector2(-1f, -2f);
    /// <summary>
    /// Holds every set-up handler until RemoveFromList or ClearAllDepthHandlers; DepthCollide scans
    /// it.
    /// </summary>
    private static System.Collections.Generic.List<DepthHandler> AllDepthHandlers = new System.Collections.Generic.List<DepthHandler>(10);
    /// <summary>
    /// Kept symmetric: when A lists B, B lists A.
    /// </summary>
    private System.Collections.Generic.List<DepthHandler> TouchingDepthHandlers = new System.Collections.Generic.List<DepthHandler>(10);
    /// <summary>
    /// Handlers this one had a larger z than when CalculateCollisions last compared them.
    /// </summary>
    private System.Collections.Generic.List<DepthHandler> BehindDepthHandlers = new System.Collections.Generic.List<DepthHandler>(10);
    /// <summary>
    /// Starts with depth forced to forceDepthValue, so height-based depth is ignored until
    /// StopForcingDepth.
    /// </summary>
    public DepthHandler(UnityEngine.Transform setTransform, CBArea areaTest, bool groundedObject, float collisionThickness, string[] NeverBehindTags, bool isHiddenInFront, float forceDepthValue, bool transparent)
        : base(setTransform) {
        this.areaTest = areaTest;
        this.groundedObject = groundedObject;
        this.collisionThickness = collisionThickness;
        this.NeverBehindTags = NeverBehindTags;
        this.transparent = transparent;
        this.hiddenInFront = isHiddenInFront;
        this.depthForced = true;
        this.SetupDepthHandler();
        // The float overload writes z without checking depthForced, which is why the forced value
        // is applied here.
        this.SetDepth(forceDepthValue);
    }
    public DepthHandler(UnityEngine.Transform setTransform, CBArea areaTest, bool groundedObject, float collisionThickness, string[] NeverBehindTags, bool isHiddenInFront, bool transparent)
        : base(setTransform) {
        this.areaTest = areaTest;
        this.groundedObject = groundedObject;
        this.collisionThickness = collisionThickness;
        this.NeverBehindTags = NeverBehindTags;
        this.transparent = transparent;
        this.hiddenInFront = isHiddenInFront;
        this.SetupDepthHandler();
        this.InitDepth();
    }
    /// <summary>
    /// Leaves hiddenInFront false.
    /// </summary>
    public DepthHandler(UnityEngine.Transform setTransform, CBArea areaTest, bool groundedObject, float collisionThickness, bool transparent)
        : base(setTransform) {
        this.areaTest = areaTest;
        this.groundedObject = groundedObject;
        this.collisionThickness = collisionThickness;
        this.NeverBehindTags = null;
        this.transparent = transparent;
        this.SetupDepthHandler();
        this.InitDepth();
    }
    /// <summary>
    /// Leaves hiddenInFront false and uses a collisionThickness of 0.05.
    /// </summary>
    public DepthHandler(UnityEngine.Transform setTransform, CBArea areaTest, bool groundedObject, bool transparent)
        : base(setTransform) {
        this.areaTest = areaTest;
        this.groundedObject = groundedObject;
        this.collisionThickness = 0.05f;
        this.NeverBehindTags = null;
        this.transparent = transparent;
        this.SetupDepthHandler();
        this.InitDepth();
    }
    private void SetupDepthHandler() {
        // Depth and collision math read boxTestRect, hence the Box requirement; other types are
        // only logged and the handler is still registered.
        if (this.areaTest.TestType != CBArea.AreaTestType.Box) {
            UnityEngine.Debug.LogError("CBArea TestType must be Box for DepthHandler: " + this.myTransform.name);
        }
        // Zero in both means no instance has read the bounds yet; a missing camera is only logged
        // and setup continues.
        if (screenTop == 0f && screenBottom == 0f) {
            if (UnityEngine.Camera.main == null) {
                UnityEngine.Debug.LogError("No main camera, unable to setup DepthHandler! Make sure main camera exists before calling this");
            }
            if (Container.screenBounds == UnityEngine.Vector3.zero) {
                Container.UpdateScreenBounds();
            }
            screenBottom = Container.screenBottom;
            screenTop = Container.screenBounds.y;
        }
        // Registering here makes this instance visible to every other handler's DepthCollide.
        AllDepthHandlers.Add(this);
    }
    public void InitDepth() {
        UnityEngine.Vector3 pos = this.myTransform.position;
        // Uses the same height that CalculateHeight returns.
        pos.y = pos.y + this.areaTest.boxTestRect.blPos.y;
        this.SetDepth(pos);
    }
    private void SetDepth(float forceDepthVal) {
        UnityEngine.Vector3 pos = this.myTransform.position;
        pos.z = forceDepthVal;
        this.myTransform.position = pos;
        if (this.OnSetDepth != null) {
            this.OnSetDepth();
        }
    }
    public void SetDepth(UnityEngine.Vector3 testPos) {
        if (this.depthForced)
            return;
        // Only z is written, so testPos supplies just a height; the transform's x and y are kept.
        UnityEngine.Vector3 pos = this.myTransform.position;
        float wholeDistance = screenTop - screenBottom;
        float relativeDistance = screenTop - testPos.y;
        // Example: screenTop 5, screenBottom -5 and testPos.y 0 give 5 / 10 = 0.5, so z = Lerp(-1,
        // -2, 0.5) = -1.5; Mathf.Lerp clamps the fraction, so a height above the top gives -1 and
        // one below the bottom gives -2.
        float depthPercentage = relativeDistance / wholeDistance;
        pos.z = UnityEngine.Mathf.Lerp(this.Depths.x, this.Depths.y, depthPercentage);
        this.myTransform.position = pos;
        if (this.OnSetDepth != null) {
            this.OnSetDepth();
        }
    }
    public void DepthCollide(UnityEngine.Vector3 movedToPos) {
        // Walks backward so RemoveAt does not skip entries; each new overlap is linked on both
        // sides at once.
        for (int i = AllDepthHandlers.Count - 1; i > -1; i--) {
            if (AllDepthHandlers[i] == null) {
                AllDepthHandlers.RemoveAt(i);
            } else if ((AllDepthHandlers[i] != this) &&
                !(this.TouchingDepthHandlers.Contains(AllDepthHandlers[i])) &&
                this.areaTest.Overlaps(AllDepthHandlers[i].areaTest)) {
                this.TouchingDepthHandlers.Add(AllDepthHandlers[i]);
                AllDepthHandlers[i].TouchingDepthHandlers.Add(this);
            }
        }
        // With nothing touching, depth comes straight from height and all behind state is reset.
        if (this.TouchingDepthHandlers.Count < 1) {
            UnityEngine.Vector3 pos = this.myTransform.position;
            pos.y = pos.y + this.areaTest.boxTestRect.blPos.y;
            this.SetDepth(pos);
            this.origoBehindOther = false;
            this.BehindDepthHandlers.Clear();
        } else {
            // Pairs that have stopped overlapping are still in this list here, because pruning
            // happens after this call.
            this.CalculateCollisions(this.TouchingDepthHandlers.ToArray());
        }
        int t;
        // Both sides of a pair are unlinked together, so the touching lists stay symmetric; neither
        // stays behind the other.
        for (t = this.TouchingDepthHandlers.Count - 1; t > -1; t--) {
            if (this.TouchingDepthHandlers[t] == null) {
                this.TouchingDepthHandlers.RemoveAt(t);
            } else if (!this.areaTest.Overlaps(this.TouchingDepthHandlers[t].areaTest)) {
                this.BehindDepthHandlers.Remove(this.TouchingDepthHandlers[t]);
                this.TouchingDepthHandlers[t].BehindDepthHandlers.Remove(this);
                this.TouchingDepthHandlers[t].TouchingDepthHandlers.Remove(this);
                this.TouchingDepthHandlers.Remove(this.TouchingDepthHandlers[t]);
            }
        }
    }
    private float CalculateHeight(DepthHandler depthHandler) {
        return depthHandler.myTransform.position.y + depthHandler.areaTest.boxTestRect.blPos.y;
    }
    /// <summary>
    /// This test and IsBehindOtherObject split on the same comparison, so each handler takes
    /// exactly one branch in CalculateCollisions; equal z counts as in front.
    /// </summary>
    private bool InFrontOfOtherObject(DepthHandler other) {
        return this.myTransform.position.z <= other.myTransform.position.z;
    }
    private bool IsBehindOtherObject(DepthHandler other) {
        return this.myTransform.position.z > other.myTransform.position.z;
    }
    private void CalculateCollisions(DepthHandler[] otherDepthHandlers) {
        this.origoBehindOther = false;
        bool isBehindSomething = false;
        // x is the lowest height allowed, a floor set by grounded handlers this one is behind; y
        // is the highest height used for depth, a cap set by handlers this one is in front of.
        UnityEngine.Vector2 yBoundaries = new UnityEngine.Vector2(float.NegativeInfinity, float.PositiveInfinity);
        for (int i = otherDepthHandlers.Length - 1; i > -1; i--) {
            if (otherDepthHandlers[i] != null) {
                if (this.IsBehindOtherObject(otherDepthHandlers[i])) {
                    isBehindSomething = true;
                    if (!this.origoBehindOther) {
                        this.origoBehindOther = this.DetermineOrigoBehindOther(otherDepthHandlers[i]);
                    }
                    if (!this.BehindDepthHandlers.Contains(otherDepthHandlers[i]))
                        this.BehindDepthHandlers.Add(otherDepthHandlers[i]);
                    if (otherDepthHandlers[i].groundedObject) {
                        // Example: another handler with height 1.0 and thickness 0.05 gives a
                        // floor of 1.05.
                        float newTopBoundary = this.CalculateHeight(otherDepthHandlers[i]) + otherDepthHandlers[i].collisionThickness;
                        yBoundaries.x = UnityEngine.Mathf.Max(newTopBoundary, yBoundaries.x);
                    }
                }
                if (this.InFrontOfOtherObject(otherDepthHandlers[i])) {
                    if (!this.origoBehindOther && otherDepthHandlers[i].hiddenInFront) {
                        this.origoBehindOther = this.DetermineOrigoBehindOther(otherDepthHandlers[i]);
                    }
                    this.BehindDepthHandlers.Remove(otherDepthHandlers[i]);
                    // Example: own height 2, the other's height 1.5 and own thickness 0.05 give
                    // min(2, 1.45) = 1.45, so depth is computed as if lower on screen and z ends
                    // up smaller than the other's.
                    float newBottomBoundary = UnityEngine.Mathf.Min(CalculateHeight(this), CalculateHeight(otherDepthHandlers[i]) - this.collisionThickness);
                    yBoundaries.y = UnityEngine.Mathf.Min(newBottomBoundary, yBoundaries.y);
                }
            }
        }
        if (isBehindSomething) {
            UnityEngine.Vector3 pos = this.myTransform.position;
            // Moves the transform itself until its height reaches the floor; with own height 0.8
            // and a floor of 1.05, y rises by 0.25.
            pos.y = UnityEngine.Mathf.Max(this.CalculateHeight(this), yBoundaries.x) - this.areaTest.boxTestRect.blPos.y;
            this.myTransform.position = pos;
            // When floor and cap conflict, the floor wins.
            yBoundaries.y = UnityEngine.Mathf.Max(yBoundaries.x, yBoundaries.y);
        }
        UnityEngine.Vector3 pos2 = this.myTransform.position;
        pos2.y = pos2.y + this.areaTest.boxTestRect.blPos.y;
        // The cap only changes the height used for depth; the transform's y is not lowered.
        pos2.y = UnityEngine.Mathf.Min(yBoundaries.y, pos2.y);
        this.SetDepth(pos2);
    }
    private bool DetermineOrigoBehindOther(DepthHandler other) {
        // On a tag match it returns false before origoBehindHandler is recorded.
        if (this.NeverBehindTags != null) {
            foreach (string tag in this.NeverBehindTags) {
                if (other.myTransform.tag == tag)
                    return false;
            }
        }
        this.origoBehindHandler = other;
        // Tests only the transform's position point against the other's area, not the whole box.
        return other.areaTest.Contains(this.myTransform.position);
    }
    public DepthHandler GetOrigoBehindHandler() {
        if (this.origoBehindHandler == null) {
            return null;
        }
        return this.origoBehindHandler;
    }
    public bool IsOrigoBehindOther() {
        return this.origoBehindOther;
    }
    public bool IsDepthAreaBehindOther(DepthHandler other) {
        return this.BehindDepthHandlers.Contains(other);
    }
    public void ForceToFront() {
        float desiredMaxY = UnityEngine.Mathf.Infinity;
        float minForcedDepth = UnityEngine.Mathf.Infinity;
        bool hasTouch = false;
        // Unforced neighbours cap the height as in CalculateCollisions; forced neighbours give a z
        // target 0.01 nearer than the nearest of them.
        for (int i = TouchingDepthHandlers.Count - 1; i > -1; i--) {
            if (this.TouchingDepthHandlers[i] != null) {
                hasTouch = true;
                if (!this.TouchingDepthHandlers[i].depthForced) {
                    var newBottomBoundary = UnityEngine.Mathf.Min(CalculateHeight(this), CalculateHeight(this.TouchingDepthHandlers[i]) - this.collisionThickness);
                    desiredMaxY = UnityEngine.Mathf.Min(newBottomBoundary, desiredMaxY);
                } else {
                    // 0.01 nearer than the nearest forced handler, however many there are.
                    minForcedDepth = UnityEngine.Mathf.Min(TouchingDepthHandlers[i].myTransform.position.z - 0.01f, minForcedDepth);
                }
            }
        }
        if (hasTouch) {
            UnityEngine.Vector3 pos = myTransform.position;
            pos.y = desiredMaxY;
            // Only pos.y feeds the depth, and the transform keeps its own y; if only forced
            // handlers touch, desiredMaxY stays infinite and the clamped Lerp gives Depths.x, -1;
            // if depth is already forced, this call does nothing.
            SetDepth(pos);
            // Forcing turns on only when a forced neighbour needs a smaller z than the one just
            // computed.
            if (minForcedDepth < myTransform.position.z) {
                pos = myTransform.position;
                pos.z = minForcedDepth;
                myTransform.position = pos;
                this.depthForced = true;
            }
        }
    }
    public void ForceToAbsoluteFront() {
        // -2.1 is below Depths.y, -2, the smallest z that height-based depth can produce, so this
        // handler is in front of every unforced one.
        this.ForceToValue(-2.1f);
    }
    public void ForceToValue(float value) {
        UnityEngine.Vector3 pos = myTransform.position;
        // A normal depth update runs first and fires OnSetDepth when depth is not already forced;
        // the forced z is then written without a callback.
        SetDepth(pos);
        pos = myTransform.position;
        pos.z = value;
        myTransform.position = pos;
        depthForced = true;
    }
    public void StopForcingDepth() {
        // z is not recomputed here; it changes on the next InitDepth or DepthCollide.
        this.depthForced = false;
    }
    public void RemoveFromList() {
        // Removes this handler from every registered touching list; its own touching and behind
        // lists are kept.
        for (int i = AllDepthHandlers.Count - 1; i > -1; i--) {
            for (int j = AllDepthHandlers[i].TouchingDepthHandlers.Count - 1; j > -1; j--) {
                if (AllDepthHandlers[i].TouchingDepthHandlers[j] == this) {
                    AllDepthHandlers[i].TouchingDepthHandlers.RemoveAt(j);
                }
            }
        }
        AllDepthHandlers.Remove(this);
    }
    public static void ClearAllDepthHandlers() {
        // Touching links between handlers and the static screen bounds stay as they are.
        AllDepthHandlers.Clear();
    }
    public void AddToList() {
        // Prevents a second entry, for example after RemoveFromList.
        if (!AllDepthHandlers.Contains(this))
            AllDepthHandlers.Add(this);
    }
    public CBArea GetAreaTest() {
        return this.areaTest;
    }
    public bool IsTransparent() {
        return this.transparent;
    }
    public delegate void DepthDelegate();
}
