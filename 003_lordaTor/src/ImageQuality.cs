namespace lordaTor
{
  public enum ImageQuality
  {
    Basic = 0,
    Standard = 1,
    High = 2,
    Best = 3,
    /// <summary>
    /// The parsers give Invalid for any quality code outside 0 to 3.
    /// </summary>
    Invalid = 4
  } //public enum ImageQuality
}
