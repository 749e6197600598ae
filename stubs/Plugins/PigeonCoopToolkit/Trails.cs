// Replacement for PigeonCoopToolkit.Effects.Trails: trail components that record the points their object passes while emitting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	[Serializable]
	public class PCTrailRendererData
	{
		public float Lifetime = 1f;
	}

	public abstract class TrailRenderer_Base : MonoBehaviour
	{
		public PCTrailRendererData TrailData = new PCTrailRendererData();
		public bool Emit = true;
		public int MaxNumberOfPoints = 50;
		protected readonly List<KeyValuePair<float, Vector3>> points = new List<KeyValuePair<float, Vector3>>();

		/// <summary>Drops every point and sets whether new ones are emitted.</summary>
		public void ClearSystem(bool emitState)
		{
			points.Clear();
			Emit = emitState;
		}

		protected virtual bool ShouldAddPoint(Vector3 position)
		{
			return true;
		}

		protected virtual void Update()
		{
			float now = Time.time;
			points.RemoveAll(point => now - point.Key > TrailData.Lifetime);
			Vector3 position = transform.position;
			if (Emit && ShouldAddPoint(position))
			{
				points.Add(new KeyValuePair<float, Vector3>(now, position));
				if (points.Count > MaxNumberOfPoints)
					points.RemoveAt(0);
			}
		}
	}

	/// <summary>Adds a point each time the object has moved MinVertexDistance from the last one.</summary>
	public class Trail : TrailRenderer_Base
	{
		public float MinVertexDistance = 0.1f;

		protected override bool ShouldAddPoint(Vector3 position)
		{
			return points.Count == 0 || (position - points[points.Count - 1].Value).magnitude >= MinVertexDistance;
		}
	}

	/// <summary>Adds a point every TimeBetweenPoints seconds.</summary>
	public class SmokePlume : TrailRenderer_Base
	{
		public float TimeBetweenPoints = 0.1f;

		protected override bool ShouldAddPoint(Vector3 position)
		{
			return points.Count == 0 || Time.time - points[points.Count - 1].Key >= TimeBetweenPoints;
		}
	}
}
