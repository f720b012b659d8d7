/// <summary>
/// Segment kinds with explicit values: COLL is 1 and OBS is 2.
/// </summary>
public enum SegmentType
{
	COLL = 1,
	OBS = 2
}
