namespace CalmeVel
{
  /// <summary>
  /// Shared values. _c is a one-character buffer for inserting a single character into a
  /// StringBuilder; it is shared, so its users are not reentrant.
  /// </summary>
  public static class G
  {
    public static char[] _c = new char[1];
    public static readonly string EmptyString = "";
  }
}
