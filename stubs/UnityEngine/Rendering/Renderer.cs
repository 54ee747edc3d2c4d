// Stands in for the engine's Renderer: nothing is drawn; it keeps its material and sorting settings.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool _enabled = true;
		private Material _sharedMaterial;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return _sharedMaterial; }
			set { _sharedMaterial = value; }
		}

		// As in the engine, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (_sharedMaterial != null && _sharedMaterial.instanceOwner != this)
				{
					_sharedMaterial = new Material(_sharedMaterial);
					_sharedMaterial.instanceOwner = this;
				}
				return _sharedMaterial;
			}
			set
			{
				_sharedMaterial = value;
			}
		}
	}
}
