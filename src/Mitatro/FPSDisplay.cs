/*
 * Writes a smoothed frame time and frames-per-second readout into the Text component on the same
 * GameObject each frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mitatro
{
  public class FPSDisplay: MonoBehaviour
  {
    protected Text display;
    protected float deltaTime;


    private void Awake()
    {
      display = GetComponent<Text>();
    }

    private void Update()
    {
      try{
        // Each frame closes 10% of the gap to the new frame time; from 0 toward 0.016 the first
        // step gives 0.0016.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        float msec = deltaTime * 1000;
        float fps = 1.0f / deltaTime;

        display.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
      }
      catch(System.Exception ex)
      {
        Debug.Log(ex);
      }
    }
  }
}
