/*
 * Defines two read-only holders: TestOptions pairs a display name with an unsigned value, and
 * TestField pairs a key with a name and can only be constructed inside its own assembly.
 */
namespace HQ.CriteriaSys
{
	public class TestOptions
	{
		public TestOptions( string inName, uint inValue )
		{
			Name = inName;
			Value = inValue;
		}

		public string Name { get; private set; }
		public uint Value { get; private set; }
	}

	public class TestField
	{
		internal TestField( PrimaryKey inKey, string inName )
		{
			Key = inKey;
			Name = inName;
		}

		public PrimaryKey Key { get; private set; }
		public string Name { get; private set; }
	}
}
