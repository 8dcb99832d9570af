/// <summary>
/// A sample component whose two public fields SaveAllSerialized stores and restores with the
/// object.
/// </summary>
public class InheritTest : SaveAllSerialized
{
    public int TestInt = 66;
    public string TestString = "AnotherVar";
}
