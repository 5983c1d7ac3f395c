/*
 * Declares DefendState, a class whose parameterless constructor has an empty body.
 */
namespace UnityStandardAssets.Vehicles.Car
{
	public class DefendState
	{
		public DefendState()
		{
			
			
		}
	}
}
