/*
 * Averages the most recent values in a fixed-size ring buffer, dividing by the number of slots
 * filled so far until the buffer is full.
 */
namespace FunGame{
	public class RollingAverage {
		private float [] sampleValues;
		private int sampleCount;
		private float valueSum;
		private int currentPosition;
		
		public RollingAverage( int sampleCount ){
			sampleValues = new float[ sampleCount ];
		}
		
		public void AddValue( float newValue ) {
			valueSum -= sampleValues[ currentPosition ];
			valueSum += newValue;
			sampleValues[ currentPosition ] = newValue;		
			currentPosition++;
			if( currentPosition > sampleCount ) {
				sampleCount = currentPosition;
			}
			
			// On each wrap the sum is rebuilt from the stored values, clearing drift from repeated
			// float subtraction.
			if( currentPosition >= sampleValues.Length ) {
				currentPosition = 0;
				valueSum = 0f;
				foreach( float d in sampleValues ) {
					valueSum += d;
				}
			}	
		}
		
		public float AverageValue{
			get{
				if( sampleCount == 0 ) {
					return 0f;
				}else{
					return valueSum / (float)sampleCount;
				}
			}
		}
		
	}
}
