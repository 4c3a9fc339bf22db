namespace lordaTor
{
	/// <summary>
	/// Summary description for DVRImages3014.
	/// </summary>
	public class DVRImages3014:IDVRImages
	{
		/// <summary>
		/// Adds nothing to IDVRImages.
		/// </summary>
		public DVRImages3014()
		{
		}
	}
}
