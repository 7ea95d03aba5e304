/*
 * Scrolls an NGUI UITexture by shifting its uvRect every frame. Awake fills an unset Target from
 * the same GameObject, and Update does nothing while Target stays null.
 */
using UnityEngine;

public class AnimateNGUITexture : MonoBehaviour 
{
        public UITexture Target;
        public Vector2 animRate = new Vector2(1.0f, 0.0f);

     void Awake()
        {
          if (Target == null)
          {
            UITexture texture = gameObject.GetComponent<UITexture>();
            if(texture != null)
              Target = texture;
          }
        }

        void Update ()
        {
          if(Target != null)
          {
            Rect rectangle = Target.uvRect;
            
            // Scaling by deltaTime makes animRate a speed in UV units per second: with (1, 0), x
            // rises by 1 each second.
            rectangle.x += animRate.x * Time.deltaTime;
            rectangle.y += animRate.y * Time.deltaTime;
            Target.uvRect = rectangle;
          }
        }
}
