using UnityEngine;
using UnityEngine.UI;

// Constrain this script to require a RectTransform and an Image component
[RequireComponent (typeof(RectTransform))]
[RequireComponent (typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
 //Image
 private Image _image;
 
 //Sprite
 private Sprite _sprite;
 
 void Start(){
  //Get the image when the script starts
  _image = GetComponent<Image>();
 }
 
 // Callback required to be implemented by implementors of ICanvasRaycastFilter
 // sp -The screen point to test, passed from the event system
 // eventCamera - The camera that is rendering to View
 // return - 'True' if ScreenPoint is valid for rast target, 'False' if not
 public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
 {
  
  // Update the current Sprite reference incase is changed.
  _sprite = _image.sprite;
 
  // Local Rect Transform reference variable
  RectTransform t = (RectTransform)transform;
 
  // Filled in relative to the pivot, then moved to start at the rect's bottom-left corner.
  Vector2 localPosition;
  
  // Get the mouse position in the RectTransform
  RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera, out localPosition);
 
  // Calculate the point of the cursor within the rect of the RectTransform.
  Vector2 p = new Vector2(localPosition.x + t.pivot.x * t.rect.width, localPosition.y + t.pivot.y * t.rect.height);
 
 
  //Declare the values needed
  Rect r = _sprite.textureRect;
  // r is measured in texture pixels and r2 in rect units; the cases below map one onto the other.
  Rect r2 = t.rect;
  int x = 0;
  int y = 0;
 
  //Calculate x and y depending of the type of image
  switch (_image.type)
  {
   // Simple and other types stretch the whole sprite over the rect, so the mapping is a plain
   // proportion.
   default:
   
    // Convert the point to a position in the sprite texture
    x = Mathf.FloorToInt(r.x + (r.width * p.x) / r2.width);
    y = Mathf.FloorToInt(r.y + (r.height * p.y) / r2.height);
    break;
 
   // Borders keep their pixel size and only the middle stretches, so each axis is split into three
   // zones.
   case Image.Type.Sliced:
 
    // Get the sprite borders its use for resizing the texture
    Vector4 br = _sprite.border;
    
    // Convert the point from the RectTransform "points" to "points" of the sprite texture
    if (p.x < br.x){
     x = Mathf.FloorToInt(r.x + p.x);
    }
    else if (p.x > r2.width - br.z){
     x = Mathf.FloorToInt(r.x + r.width - (r2.width - p.x));
    }else{
     // The stretched middle region is scaled back down to the sprite's unscaled middle.
     x = Mathf.FloorToInt(r.x + br.x + ((p.x - br.x)/(r2.width - br.x - br.z)) * (r.width - br.x - br.z));
    }
 
    if (p.y < br.y){
     y = Mathf.FloorToInt(r.y + p.y);
    }else if (p.y > r2.height - br.w){
     y = Mathf.FloorToInt(r.y + r.height - (r2.height - p.y));
    }else{
     y = Mathf.FloorToInt(r.y + br.y + ((p.y - br.y)/(r2.height - br.y - br.w)) * (r.height - br.y - br.w));
    }
    
    break;
  
  }
 
  // GetPixel throws when the texture is not readable, which lands in the catch below.
  try
  {
   //Get pixel alpha
   Color c = _sprite.texture.GetPixel(x, y);
 
   // Clicks only count on pixels more than half opaque, so transparent areas let events fall
   // through.
   return(c.a > 0.5f);
  }
 
  //texture must be incorrect. disabling.
  catch (UnityException)
  {
   // Removes the filter so later raycasts fall back to the Image's normal rectangle hit test.
   Destroy(this);
  }
 
  return false;
 }
}
