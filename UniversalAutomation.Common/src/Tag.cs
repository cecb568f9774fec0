/*
 * Stored tag with a name, description and color.
 */
namespace UniversalAutomation
{
	public class Tag : IModel
	{
		public Tag()
		{
		}

		/// <summary>
		/// Description comes before color here, the reverse of the property order, so passing
		/// values in property order swaps them.
		/// </summary>
		public Tag(string name, string description , string color)
		{
			Name = name;
			Description = description;
			Color = color;
		}

		public long Id { get; set; }
		public string Name { get; set; }
		public string Color { get; set; }
		public string Description { get; set; }
	}
}
