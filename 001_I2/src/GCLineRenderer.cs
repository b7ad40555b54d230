/*
 * Wraps a Vectrosity VectorLine, built in Awake from the points list and width, and ties its
 * automatic 3D drawing to whether the component is enabled. GCStart applies the inspector settings
 * once, on the first enable, and guards itself with started. After that, each enable reactivates
 * and redraws the line and each disable stops it. Destroying the component also destroys the
 * line's own game object.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;


public class GCLineRenderer : MonoBehaviour
{
    public Color initColor = Color.white;
    public Material material;
    public Texture texture;
    public float width;
    public bool useTransform = true;
    [HideInInspector]
    public VectorLine line;
    public List<Vector3> points = new List<Vector3>();
    public bool doted;
    bool started;

    
    void Awake() {
        started = false;
        // Width is only read here, so changing the width field later does not reach the line.
        line = new VectorLine("a", points, width, LineType.Continuous);
    }

    public Color color {
        set {
            if (line != null)
                line.color = value;
        }
    }

    void Start() {
        // By the time Start runs, OnEnable has already set started, so this stop-and-restart does
        // not re-run GCStart.
        OnDisable();
        OnEnable();
    }

    void GCStart () {
        if (doted)
            line.lineType = LineType.Points;
        
        if (useTransform)
            line.drawTransform = gameObject.transform;
        
        if (material != null) 
            line.material = material;
        if (texture != null) 
            line.texture = texture;
        color = initColor;
        if (enabled)
            line.Draw3DAuto();
		started = true;
	}

    void OnDisable() {
        if (line != null) {
            line.StopDrawing3DAuto();
            line.active = false;
        }
    }

    void OnEnable() {
        if (line != null) {
	        if (!started)
	        	GCStart();
            line.active = true;
            line.Draw3DAuto();
        }
    }

    void OnDestroy() {
        // m_go is the line's own game object, which is removed together with this component.
        if (line != null)
            Destroy(line.m_go);
    }
}
