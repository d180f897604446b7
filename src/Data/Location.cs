/*
 * Plain data object for one row of the locations table. ToString returns Name, so it displays by
 * name.
 */
namespace Pocket_Logbook.Data
{
	public class Location
	{
        public int ID;
        public string Name;
        public bool DefaultRoute;

        public Location()
        {}

        public Location(int id, string name)
		{
            ID       = id;
            Name     = name;
		}

        public override string ToString()
        {
            return Name;
        }

    }
}
