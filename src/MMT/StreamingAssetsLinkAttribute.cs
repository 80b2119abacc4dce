using UnityEngine;
using System;

namespace MMT
{
	/// <summary>
	/// Marks a field as a link into the StreamingAssets folder, with the given type and label.
	/// </summary>
	public class StreamingAssetsLinkAttribute : PropertyAttribute
	{
		/// <summary>
		/// The type and label are fixed at construction; the private setters keep them read-only
		/// afterwards.
		/// </summary>
		public StreamingAssetsLinkAttribute (Type a_type, string a_label)
		{
			LinkType = a_type;
			Label = a_label;
		}

		public Type LinkType 
		{
			get; 
			private set;
		}

		public string Label 
		{
			get;
			private set;
		}

	}
}
