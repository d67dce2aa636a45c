namespace RENDALOR.Database.Comparator.Core
{
	public class ModifyColumn
	{
		public DbColumn Column { get; set; }
		public DbColumn OldColumn { get; set; }
		public DbModification ModificationType { get; set; }
		public bool Processed { get; set; }
	}
}
