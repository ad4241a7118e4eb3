/*
 * Morphs one sprite shape spline between two others. OnEnable copies points and tangents of the
 * base, start and target splines into arrays; Update then writes a blend of the start and target
 * copies into the base spline, weighted by Amount.
 */
using UnityEngine;
using UnityEngine.U2D;
namespace Game
{
  public class SpriteShapeMovement : MonoBehaviour
  {
    /// <summary>
    /// Base is the spline that gets written; start and target are only read.
    /// </summary>
    [SerializeField] private SpriteShapeController _spriteShapeBase;
    [SerializeField] private SpriteShapeController _spriteShapeStart;
    [SerializeField] private SpriteShapeController _spriteShapeTarget;
  
    // Base Sprite Shape
    [HideInInspector] public int SpriteShapeBasePointCount;
    [HideInInspector] public Vector2[] SpriteShapeBasePoints;
    [HideInInspector] public Vector2[] SpriteShapeBaseLeftTangents;
    [HideInInspector] public Vector2[] SpriteShapeBaseRightTangents;
  
    // Start Sprite Shape
    [HideInInspector] public int SpriteShapeStartPointCount;
    [HideInInspector] public Vector2[] SpriteShapeStartPoints;
    [HideInInspector] public Vector2[] SpriteShapeStartLeftTangents;
    [HideInInspector] public Vector2[] SpriteShapeStartRightTangents;
  
    // Target Sprite Shape
    [HideInInspector] public int SpriteShapeTargetPointCount;
    [HideInInspector] public Vector2[] SpriteShapeTargetPoints;
    [HideInInspector] public Vector2[] SpriteShapeTargetLeftTangents;
    [HideInInspector] public Vector2[] SpriteShapeTargetRightTangents;
  
    [SerializeField] private float _moveAmount;
    [SerializeField] private float _moveSpeed;
  
    public float Amount;
  
    void OnEnable()
    {
      // Runs on every enable, so the copies are taken again each time FaceController switches this
      // morph on.
      SpriteShapeBasePointCount = _spriteShapeBase.spline.GetPointCount();
      SpriteShapeBasePoints = new Vector2[SpriteShapeBasePointCount];
      SpriteShapeBaseLeftTangents = new Vector2[SpriteShapeBasePointCount];
      SpriteShapeBaseRightTangents = new Vector2[SpriteShapeBasePointCount];
      for (int i = 0; i < SpriteShapeBasePointCount; i++)
      {
        SpriteShapeBasePoints[i] = _spriteShapeBase.spline.GetPosition(i);
        SpriteShapeBaseLeftTangents[i] = _spriteShapeBase.spline.GetLeftTangent(i);
        SpriteShapeBaseRightTangents[i] = _spriteShapeBase.spline.GetRightTangent(i);
      }
  
      SpriteShapeTargetPointCount = _spriteShapeTarget.spline.GetPointCount();
      SpriteShapeTargetPoints = new Vector2[SpriteShapeTargetPointCount];
      SpriteShapeTargetLeftTangents = new Vector2[SpriteShapeTargetPointCount];
      SpriteShapeTargetRightTangents = new Vector2[SpriteShapeTargetPointCount];
      for (int i = 0; i < SpriteShapeTargetPointCount; i++)
      {
        SpriteShapeTargetPoints[i] = _spriteShapeTarget.spline.GetPosition(i);
        SpriteShapeTargetLeftTangents[i] = _spriteShapeTarget.spline.GetLeftTangent(i);
        SpriteShapeTargetRightTangents[i] = _spriteShapeTarget.spline.GetRightTangent(i);
      }
  
      SpriteShapeStartPointCount = _spriteShapeStart.spline.GetPointCount();
      SpriteShapeStartPoints = new Vector2[SpriteShapeStartPointCount];
      SpriteShapeStartLeftTangents = new Vector2[SpriteShapeStartPointCount];
      SpriteShapeStartRightTangents = new Vector2[SpriteShapeStartPointCount];
      for (int i = 0; i < SpriteShapeStartPointCount; i++)
      {
        SpriteShapeStartPoints[i] = _spriteShapeStart.spline.GetPosition(i);
        SpriteShapeStartLeftTangents[i] = _spriteShapeStart.spline.GetLeftTangent(i);
        SpriteShapeStartRightTangents[i] = _spriteShapeStart.spline.GetRightTangent(i);
      }
    }
  
    /// <summary>
    /// Writes the base spline every frame while enabled; once disabled, the base keeps the last
    /// shape written.
    /// </summary>
    void Update()
    {
      MoveSplinePositions(Amount);
    }
  
    /// <summary>
    /// Blends each point and both tangents from start toward target and writes them into base at
    /// the same index. Vector2.Lerp clamps t to 0..1; e.g. t = 0.25 with start (0,0) and target
    /// (4,2) gives (1, 0.5).
    /// </summary>
    private void MoveSplinePositions(float t)
    {
      // The loop uses the base point count, so start and target each need at least that many
      // points; the base arrays are used here only for their count.
      for (int i = 0; i < SpriteShapeBasePointCount; i++)
      {
        Vector2 newPosition =
          Vector2.Lerp(SpriteShapeStartPoints[i], SpriteShapeTargetPoints[i], t);
        Vector2 newLeftTangent = Vector2.Lerp(SpriteShapeStartLeftTangents[i], SpriteShapeTargetLeftTangents[i], t);
        Vector2 newRightTangent =
          Vector2.Lerp(SpriteShapeStartRightTangents[i], SpriteShapeTargetRightTangents[i], t);
  
        _spriteShapeBase.spline.SetPosition(i, newPosition);
        _spriteShapeBase.spline.SetLeftTangent(i, newLeftTangent);
        _spriteShapeBase.spline.SetRightTangent(i, newRightTangent);
      }
    }
  }
}
