/*
 * Unity property attribute that stores the name of an atlas asset field, empty by default.
 */
using UnityEngine;

namespace Spine.Unity {
	public class SpineAtlasRegion : PropertyAttribute {
		public string atlasAssetField;

		public SpineAtlasRegion (string atlasAssetField = "") {
			this.atlasAssetField = atlasAssetField;
		}
	}

}
