using System;
using UnityEngine;

namespace ZalreLia.Location
{
	[Serializable]
	/// <summary>
	/// Contains the location info.
	/// </summary>
	public class LocationInfo
	{
		/// <summary>
		/// longitude of the location.
		/// </summary>
		public double longitude;
		/// <summary>
		/// latitude of the location.
		/// </summary>
		public double latitude;
		/// <summary>
		/// Name of the location.
		/// </summary>
		public string name;
		/// <summary>
		/// Address fields are plain strings with no validation; any of them may be empty or null
		/// when only coordinates are known.
		/// </summary>
		public string countryCode;
		public string country;
		public string postalAddress;
		public string postalCode;
		public string administrativeArea;//state
		public string subAdministrativeArea;//district
		public string locality; //city
		public string subLocality;
		public string throughFare;
		public string subThroughFare;

		public override string ToString ()
		{
			// ToString yields the whole record as JSON rather than a type name, so logging or
			// string concatenation prints every field, including unset strings.
			return JsonHelper.SerializeObject(this);
		}
	}
}
