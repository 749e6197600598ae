/// <summary>
/// Keeps a running sum and count of a subclass's Value readings. Start resets both, and each Update
/// adds one sample. Average is their mean, which is NaN if no Update has run since Start.
/// </summary>
public abstract class SpeedTester {
    public abstract float Value { get; }

    public float Average {
        get { return mAccum / mCount; }
    }

    protected float mAccum;
    protected int mCount;

    public void Start() {
        mAccum = 0f;
        mCount = 0;
    }

    public virtual void Update() {
        mAccum += Value;
        mCount++;
    }
}
