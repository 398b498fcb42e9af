/*
 * Holds four names for one profile. Setting the primary name also fills the display name while
 * that is null or empty, so an earlier SetDisplayName is kept and a later one overrides it.
 * ToString returns the display name, which may be null.
 */
using System;

internal sealed class ProfileNames
{
	private String primaryName;
	private String displayName;
	private String shortName;
	private String fullName;
	internal ProfileNames() : base()
	{
	}
	internal String GetPrimaryName()
	{
		return primaryName;
	}
	internal void SetPrimaryName(String value)
	{
		primaryName = value;
		if (string.IsNullOrEmpty(displayName))
		{
			displayName = value;
		}
	}
	internal String GetDisplayName()
	{
		return displayName;
	}
	internal void SetDisplayName(String value)
	{
		displayName = value;
	}
	internal String GetShortName()
	{
		return shortName;
	}
	internal void SetShortName(String value)
	{
		shortName = value;
	}
	internal String GetFullName()
	{
		return fullName;
	}
	internal void SetFullName(String value)
	{
		fullName = value;
	}
	public override String ToString()
	{
		return displayName;
	}
}
