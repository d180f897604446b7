/*
 * Field holder shaped like one row of the via table.
 */
namespace Pocket_Logbook.Data
{
	public class Via
	{
        public int ID;
        public int RecordId;
        public int LocationId;
	}
}
