/// <summary>
/// Holds a closed range from baseTime plus startOffset to baseTime plus endOffset minutes, both
/// moved leadMinutes earlier. Example: base 09:00, offsets 15 and 30 and lead 5 give 09:10 to
/// 09:25, with both ends included.
/// </summary>
internal sealed class TimeWindow
{
	private System.DateTime start;
	private System.DateTime end;
	internal TimeWindow(System.DateTime baseTime, int startOffset, int endOffset, int leadMinutes)
	{
		start = baseTime.AddMinutes(startOffset);
		end = baseTime.AddMinutes(endOffset);
		start = start.AddMinutes(-leadMinutes);
		end = end.AddMinutes(-leadMinutes);
	}
	public bool IsInWindow(System.DateTime time)
	{
		return time >= start && time <= end;
	}
}
