namespace FTM.Services
{
	/// <summary>An address to open, with the method and the data to post (null for a plain GET).</summary>
	public class Endpoint
	{
		public string Location { get; set; }
		public string Method { get; set; } = "GET";
		public byte[] Data { get; set; }
	}
}
