using System.Data.SqlTypes;

namespace SearchData
{
	/// <summary>
	/// Represents a column in the database
	/// </summary>
	public class Column
	{
		/// <summary>
		/// Starts null until assigned; the array is stored and returned as given, not copied.
		/// </summary>
		public string[] Constraints
		{
			get
			{
				return constraints;
			}

			set
			{
				// Set the constraints
				constraints = value;
			}
		}
		private string[] constraints = null;
	}
}
