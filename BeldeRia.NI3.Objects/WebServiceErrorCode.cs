namespace BeldeRia.NI3.Objects
{
	//
	// WebServiceErrorCode enumerator
	//
	public enum WebServiceErrorCode
	{
		/// <summary>
		/// Shared by both web service responses; zero means success, which is also the default of
		/// the enum.
		/// </summary>
		NoError = 0,                // No error
		UnknownProduct = 1,		    // The product isn't defined in the web service
	}
}
