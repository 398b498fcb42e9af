/// <summary>
/// Three whole numbers of an exchange's session: opening minute of the day, closing minute of the
/// day, and the exchange's offset from UTC in minutes. Each is a get/set method pair.
/// </summary>
internal sealed class ValueTriplet
{
    private int first;

    private int second;

    private int third;

    internal ValueTriplet()
    {
    }

    internal int FirstValue()
    {
        return this.first;
    }

    internal void FirstValue(int value)
    {
        this.first = value;
    }

    internal int SecondValue()
    {
        return this.second;
    }

    internal void SecondValue(int value)
    {
        this.second = value;
    }

    internal int ThirdValue()
    {
        return this.third;
    }

    internal void ThirdValue(int value)
    {
        this.third = value;
    }
}
