using System.Collections.Generic;

/// <summary>
/// Description of SingletonIndex.
/// </summary>
internal class SingletonIndex
{
	internal static Dictionary<string,int> synergyIndex;
	internal static Dictionary<string,int> pulseProgramIndex;
}
