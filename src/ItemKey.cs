/// <summary>
/// Mutable holder for three strings (name, code and group) plus an active flag. No constructor sets
/// the flag, so it starts false. ToString fills a table-supplied format with name, code and group,
/// in that order.
/// </summary>
internal sealed class ItemKey
{
	string name;
	string code;
	string group;
	bool active;

	internal ItemKey()
	{ }

	internal ItemKey(string name, string code, string group)
	{
		this.name = name;
		this.code = code;
		this.group = group;
	}

	internal string GetName()
	{
		return name;
	}

	internal void SetName(string name)
	{
		this.name = name;
	}

	internal string GetCode()
	{
		return code;
	}

	internal void SetCode(string code)
	{
		this.code = code;
	}

	internal string GetGroup()
	{
		return group;
	}

	internal void SetGroup(string group)
	{
		this.group = group;
	}

	internal bool IsActive()
	{
		return active;
	}

	internal void SetActive(bool active)
	{
		this.active = active;
	}

	public override string ToString()
	{
		string ret = string.Format(StringTable.LookupString(130583320), name, code, group);
		return ret;
	}
}
