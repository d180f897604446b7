/*
 * Field holder for one row of the records table, filled by ReadRecords and written by NewRecord
 * and UpdateRecord.
 */
using System;

namespace Pocket_Logbook.Data
{
	public class Record
	{
        public int ID;
        public DateTime DateStart;
        public int KmStart;
        public int OriginId;
        public DateTime DateEnd;
        public int KmEnd;
        public int DestinationId;
        public string Notes;
	}
}
