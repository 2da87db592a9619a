using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records a drawn stroke, rejecting samples that come both too far and too late after the last
/// one.
/// </summary>
public class DrawStroke {

	private List<Vector2> positions = new List<Vector2>();
	private float lastSampleTime;
	private float spatialThreshold;
	private float temporalThreshold;

	private float maximumGap;
	
	public DrawStroke (float spatialThreshold = 1f, float temporalThreshold = 0.2f) {

		this.spatialThreshold = spatialThreshold;
		this.temporalThreshold = temporalThreshold;

		lastSampleTime = -1;
		maximumGap = -1;
	}

	public List<Vector2> GetPositions () {
		return positions;
	}

	public float GetMaximumGap () {
		return maximumGap;
	}
	
	/// <summary>
	/// Each pass keeps the end points and, for each triple, adds the two segment midpoints and a
	/// point blended toward the middle node.
	/// </summary>
	public List<Vector2> GetSmoothedPositions (int iterations = 1) {
		List<Vector2> smoothedPositions = new List<Vector2>();
		List<Vector2> smoothingSource = new List<Vector2>();

		for (int iteration = 0; iteration < iterations; iteration++) {

			if (iteration == 0) {
				smoothingSource = new List<Vector2>(positions);
			}
			
			smoothedPositions.Add(smoothingSource[0]);
			// Each pass smooths a copy, so the recorded positions stay as they are; fewer than 3
			// points add only the end points.
			for (int i = 0; i < smoothingSource.Count - 2; i++) {
				
				// Calculate control points
				Vector2 p0 = ((smoothingSource[i + 1] - smoothingSource[i]) * .5f) + smoothingSource[i];
				Vector2 p1 = ((smoothingSource[i + 2] - smoothingSource[i + 1]) * .5f) + smoothingSource[i + 1];
				Vector2 p2 = (((p1 - p0) * .5f) + p0 + smoothingSource[i + 1]) * .5f;
				
				// first first control point
				// so nodes can move alongside control points to make corners fluid
				smoothedPositions.Add(p0);
				
				// add middle point
				// (it has to come between 2 control points for the curve to smooth out corners)
				smoothedPositions.Add(p2);
				
				// The last triple also adds its second midpoint before the final point.
				if (i == smoothingSource.Count - 3) {
					smoothedPositions.Add(p1);
				}
			}
			smoothedPositions.Add(smoothingSource[smoothingSource.Count - 1]);

			if (iteration != iterations - 1) {
				smoothingSource.Clear();
				for (int m = 0; m < smoothedPositions.Count; m++) {
					smoothingSource.Add(smoothedPositions[m]);
				}
				smoothedPositions.Clear();
			}
		}

		// Zero or negative iterations return the raw list itself, not a copy.
		if (iterations < 1) {
			return positions;
		}

		return smoothedPositions;
	} 
	
	public bool AddPosition (Vector2 samplePosition) {
		
		if (positions.Count > 0) {
			// A jump is rejected only when it is beyond spatialThreshold and over
			// temporalThreshold seconds late; the first sample is always accepted.
			if ((samplePosition - positions[positions.Count-1]).sqrMagnitude > spatialThreshold * spatialThreshold && lastSampleTime >= 0 && Time.time - lastSampleTime > temporalThreshold) {
				return false;
			}

			// maximumGap keeps the largest x step between accepted samples and stays -1 until the
			// second sample.
			float horizontalGap = Mathf.Abs(samplePosition.x - positions[positions.Count-1].x);
			
			if (horizontalGap > maximumGap) {
				maximumGap = horizontalGap;
			}
				
		}
		
		positions.Add(samplePosition);
		lastSampleTime = Time.time;
		
		return true;
	}

}
