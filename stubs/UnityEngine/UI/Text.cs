// Stands in for the engine's UI Text: keeps its string, font and layout settings.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public float lineSpacing { get; set; } = 1f;
	}
}
