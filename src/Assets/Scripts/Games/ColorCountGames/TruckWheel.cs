/*
 * Spins the wheel each physics step faster the farther its parent truck is horizontally from
 * stationX, stopping once the truck reaches it.
 */
using UnityEngine;

public class TruckWheel : MonoBehaviour
{
   public ZooTruck zooTruck;
   public float stationX;
   public float _distance = 0f;
        
   public void Awake()
   {
      zooTruck = transform.parent.GetComponent<ZooTruck>();
   }

   public void FixedUpdate()
   {
      if (zooTruck != null)
      {
         // Only x differs between the two points, so this is the horizontal gap.
         _distance = Vector2.Distance(zooTruck.transform.position, new Vector2(stationX, zooTruck.transform.position.y));
         // With dir 1 and a gap of 2, this turns 720 degrees per second clockwise.
         transform.Rotate(0, 0, -360 * zooTruck.dir * Time.deltaTime * Mathf.Abs(_distance));
      }
   }
}
