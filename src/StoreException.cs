/*
 * An exception that can carry a detail string, a ConnectionPhase value and a numeric code. The
 * code is set only by the constructor that takes it and has no setter, so it stays 0 otherwise.
 * The detail and the phase are set afterwards through their setters.
 */
using System;

internal sealed class StoreException : Exception
{
	private string detail;

	private ConnectionPhase inner;

	private uint code;

	public StoreException()
	{
	}

	public StoreException(string message)
		: base(message)
	{
	}

	public StoreException(string message, uint customErrorCode)
		: base(message)
	{
		code = customErrorCode;
	}

	public StoreException(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	public string GetDetail()
	{
		return detail;
	}

	public void SetDetail(string value)
	{
		detail = value;
	}

	public ConnectionPhase GetInner()
	{
		return inner;
	}

	public void SetInner(ConnectionPhase value)
	{
		inner = value;
	}

	public uint GetCode()
	{
		return code;
	}
}
