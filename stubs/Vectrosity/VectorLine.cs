// Stand-in for Vectrosity (a line renderer): VectorLine keeps its points and settings and whether it
// is drawn automatically, and draws nothing. Its m_go is the object the line would be drawn on.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
        Discrete,
        Points
    }

    public class VectorLine
    {
        public string name;
        public List<Vector3> points3;
        public float lineWidth;
        public LineType lineType;
        public Color color = Color.white;
        public Transform drawTransform;
        public Material material;
        public Texture texture;
        public bool active = true;
        public GameObject m_go;
        public bool isAutoDrawing { get; private set; }

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType)
        {
            this.name = name;
            points3 = points;
            lineWidth = width;
            this.lineType = lineType;
            m_go = new GameObject(name);
        }

        public void Draw3DAuto()
        {
            isAutoDrawing = true;
        }

        public void StopDrawing3DAuto()
        {
            isAutoDrawing = false;
        }
    }
}
