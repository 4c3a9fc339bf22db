namespace lordaTor
{
	/// <summary>
	/// VideoModes enum.
	/// </summary>
	public enum VideoMode
  {
		/// <summary>
		/// Separates live viewing from recorded playback.
		/// </summary>
		live = 0,
		playback = 1
  } //public enum VideoMode
}
