/// <summary>
/// Holds scoring tuning values as a singleton with plain getters and setters. The sliding window
/// length stays zero until it is set. Scaling, clamping and auto-adjust all start enabled, with a
/// threshold scaling of 1.1 and a clamp value of 3.4.
/// </summary>
public class GALVONEXScoringParams : Singleton<GALVONEXScoringParams>
{
	protected int slidingWindowsLength;

	protected bool scalingEnabled = true;

	protected bool clampingEnabled = true;

	protected float thdScaling = 1.1f;

	protected float clampValue = 3.4f;

	protected bool autoAdjustEnabled = true;

	public int getSlidingWindowsLength()
	{
		return this.slidingWindowsLength;
	}

	public void setSlidingWindowsLength(int slidingWindowsLength)
	{
		this.slidingWindowsLength = slidingWindowsLength;
	}

	public bool isAutoAdjustEnabled()
	{
		return this.autoAdjustEnabled;
	}

	public void setAutoAdjustEnabled(bool autoAdjustEnabled)
	{
		this.autoAdjustEnabled = autoAdjustEnabled;
	}

	public bool isClampingEnabled()
	{
		return this.clampingEnabled;
	}

	public void setClampingEnabled(bool clampingEnabled)
	{
		this.clampingEnabled = clampingEnabled;
	}

	public float getThdScaling()
	{
		return this.thdScaling;
	}

	public void setThdScaling(float thdScaling)
	{
		this.thdScaling = thdScaling;
	}

	public bool isScalingEnabled()
	{
		return this.scalingEnabled;
	}

	public void setScalingEnabled(bool scalingEnabled)
	{
		this.scalingEnabled = scalingEnabled;
	}

	public float getClampValue()
	{
		return this.clampValue;
	}

	public void setClampValue(float clampValue)
	{
		this.clampValue = clampValue;
	}
}
