/*
 * Drives a four-point fishing line between a rod tip (lineStart), a point at the ice rim height
 * (lineMiddle_high), a point at water level (lineMiddle) and the jig (lineEnd), clamping the lower
 * points inside the hole radius around holeCenter. The scene calls the per-state Update methods
 * (line down, line up, in transition) each frame, while PutDown, PullUp, ZoomToJig and
 * MoveOffScreen start iTween moves or coroutines that report back by invoking named methods on the
 * scene object. LateUpdate then copies the four points into the LineRenderer, so any position set
 * earlier in the frame is what gets drawn. The shared flag lineIsUp starts and stops the jig sway
 * coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class FishingLineController : LineControllerBase
{
	/// <summary>
	/// World position the jig flies to when zoomed, set in Initialize from the camera pose.
	/// </summary>
	public Vector3 jigZoomPos;
	public float widthMultiplier = 0.001f; // 0.001f is about 1px in iPad Air 2
	
	public override void Initialize(FishingScene scene)
	{
		base.Initialize (scene);

		// lineDown takes the jig's starting position as the resting spot under the ice, and lineUp
		// sits 20 units above it.
		lineDown = lineEnd.transform.position;

		lineUp = lineDown;
		lineUp.y += 20f;

		// hide line fragments behind start
		lineMiddle.transform.position = lineUp;
		lineEnd.transform.position = lineUp;

		Transform t = scene.sceneCamera.transform;
		// 2.3 units along the camera's forward axis and 1 unit higher, so the zoomed jig lands
		// just in front of the view.
		jigZoomPos = t.position + t.forward*2.3f + Vector3.up;
	}

	private void UpdateLineWidth()
	{
		// Width grows linearly with camera distance so the line keeps a roughly constant on-screen
		// thickness; at the default multiplier, a jig 10 units away gives a width of 0.01.
		float width = widthMultiplier * Vector3.Distance(lineEnd.transform.position, scene.sceneCamera.transform.position);
		
		lineRenderer.SetWidth(width, width);
	}

	 // update jig position on ice
	public override void UpdateLineDown()
	{
		if(!hasLineStart)
		{
			return;
		}

        // Only x and z follow the rod tip, so lineDown keeps its depth.
        lineDown.x = lineStart.transform.position.x;
        lineDown.z = lineStart.transform.position.z;

		float heightPercentage = iceRimHeight;
		// Fraction along end-to-start where the line crosses the rim height; with end y = -10,
		// start y = 10 and rim height 0, (0 + 10) / 20 = 0.5, the midpoint.
		heightPercentage = (heightPercentage - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);
		Vector3 target = Vector3.Lerp(lineEnd.transform.position, lineStart.transform.position, heightPercentage);
		target.y = scene.water.transform.position.y;
		
		// At 60 fps with no slush, each frame covers about 10/60 ≈ 0.17 of the gap; full slush (1)
		// reduces the factor to zero and freezes the point.
		Vector3 newPos = Vector3.Lerp(lineMiddle.transform.position, target, Time.deltaTime * 10f * (1f - slush.SlushPercent));
		
		if(Vector3.Distance(newPos, scene.water.transform.position) > iceRimRadius)
		{
			// The clamp keeps the previous point's direction from the water centre rather than
			// newPos's, so the point stops on the rim where it already was.
			newPos = scene.water.transform.position + (lineMiddle.transform.position - scene.water.transform.position).normalized * iceRimRadius;
		}
		
		newPos.y = scene.water.transform.position.y;
		
		lineMiddle.transform.position = newPos;
		
		// Same crossing idea, but between the water-level point and the rod tip at the hole
		// centre's height, giving the upper bend.
		heightPercentage = (holeCenter.y - lineMiddle.transform.position.y) / (lineStart.transform.position.y - lineMiddle.transform.position.y);
		newPos = Vector3.Lerp(lineMiddle.transform.position, lineStart.transform.position, heightPercentage);
		
		if(Vector3.Distance(newPos, holeCenter) > iceRimRadius)
		{
			newPos = holeCenter + (lineMiddle_high.transform.position - holeCenter).normalized * iceRimRadius;
		}
		
		lineMiddle_high.transform.position = newPos;

		Debug.DrawRay(lineMiddle.transform.position, Vector3.up*3f, Color.red);
		Debug.DrawRay(lineMiddle_high.transform.position, Vector3.up*3f, Color.green);
		
		// The jig drifts horizontally toward the water point at a slower rate (2 per second) and
		// keeps its own depth.
		lineEnd.transform.position = Vector3.Lerp(lineEnd.transform.position, new Vector3(lineMiddle.transform.position.x, lineEnd.transform.position.y, lineMiddle.transform.position.z), Time.deltaTime*2f);
        lineEndVisual.transform.localPosition = Vector3.zero;
	}
	
	public override void UpdateLineMiddle()
	{
		float heightPercentage = 0f;
		
		// With a zero target height this is the fraction where the line crosses y = 0; the
		// water-level y is then forced afterwards.
		heightPercentage = (heightPercentage - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);
		
		Vector3 target = Vector3.Lerp(lineEnd.transform.position, lineStart.transform.position, heightPercentage);
		target.y = scene.water.transform.position.y;

		Vector3 newPos = Vector3.Lerp(lineMiddle.transform.position, target, Time.deltaTime * 10f * (1f - slush.SlushPercent));
		
		if(Vector3.Distance(newPos, scene.water.transform.position) > iceRimRadius)
		{
			newPos = scene.water.transform.position + (lineMiddle.transform.position - scene.water.transform.position).normalized * iceRimRadius;
		}
		
		newPos.y = scene.water.transform.position.y;
		
		lineMiddle.transform.position = newPos;
		
		heightPercentage = iceRimHeight;
		// The ratio only picks the horizontal location of the upper bend; its y is overwritten
		// with the rim height at the end.
		heightPercentage = (heightPercentage - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);
		
		target = Vector3.Lerp(lineEnd.transform.position, lineStart.transform.position, heightPercentage);
		
		newPos = Vector3.Lerp(lineMiddle_high.transform.position, target, Time.deltaTime * 10f * (1f - slush.SlushPercent));
		
		if(Vector3.Distance(newPos, holeCenter) > iceRimRadius)
		{
			// When clamped, the point is lifted to rim height and kept on the rim along its
			// previous direction.
			newPos = holeCenter + Vector3.up * iceRimHeight + (lineMiddle_high.transform.position - holeCenter).normalized * iceRimRadius;
		}
		
		newPos.y = iceRimHeight;
		
		lineMiddle_high.transform.position = newPos;
	}
	
	public override void ZoomToJig (float delay = 2.2f)
	{
		Vector3 targetPos = jigZoomPos;
		// Jig type 2 is aimed 0.3 units higher than the stored zoom position.
		if(scene.playerLogic.equippedJigType == 2)
		{
			targetPos += Vector3.up * 0.3f;
		}

		// After the delay plus the 2-second move, iTween calls ZoomedToJig on the scene object.
		iTween.MoveTo(lineEnd, iTween.Hash("time", 2f, "position", targetPos, "delay",  delay, "oncompletetarget", scene.gameObject, "oncomplete", "ZoomedToJig"));
	}

	public override void Hide ()
	{
		lineEnd.transform.position = lineStart.transform.position;
		lineMiddle.transform.position = lineStart.transform.position;
	}

	public override void UpdateLineUp ()
	{
		// The guard starts the sway coroutine only on the first frame after lineIsUp was false,
		// avoiding several coroutines running at once.
		if(!lineIsUp)
		{
			lineIsUp = true;
			StartCoroutine(ChangeVisualOffset());
		}

		// The water-level point eases toward 3 units above the jig, so the line hangs straight,
		// while the upper bend collapses onto the rod tip.
		lineMiddle.transform.position = Vector3.Lerp(lineMiddle.transform.position, lineEnd.transform.position + Vector3.up * 3f, Time.deltaTime * 3f);
		lineMiddle_high.transform.position = lineStart.transform.position;
        lineEndVisual.transform.localPosition = lineEndVisualOffset;
	}

	//call when transitioning from up to down hang jig just above ice
	public override void UpdateInTransition()
	{
		if(!lineIsUp)
		{
			lineIsUp = true;
			StartCoroutine(ChangeVisualOffset());
		}

		// Below y = 0 the resting point follows the water-level point horizontally at half the
		// slush damping of the other updates; at or above zero it is recentred on the hole.
		if(lineEnd.transform.position.y < 0f)
		{
			lineDown.x = Mathf.Lerp(lineDown.x, lineMiddle.transform.position.x, Time.deltaTime * 5f * (1f - slush.SlushPercent / 2f));
			lineDown.z = Mathf.Lerp(lineDown.z, lineMiddle.transform.position.z, Time.deltaTime * 5f * (1f - slush.SlushPercent / 2f));

			float height = lineDown.y;
			// Setting y to the hole centre's height first makes the distance test and clamp purely
			// horizontal; the original depth is restored right after.
			lineDown.y = holeCenter.y;

			if(Vector3.Distance(holeCenter, lineDown) > iceRimRadius)
			{
				lineDown = holeCenter + Vector3.ClampMagnitude(lineDown - holeCenter, iceRimRadius);
			}
			lineDown.y = height;
		}
		else
		{
			lineDown.x = holeCenter.x;
			lineDown.z = holeCenter.z;
			lineMiddle.transform.position = lineStart.transform.position;
			lineMiddle_high.transform.position = lineStart.transform.position;
		}

        lineEndVisual.transform.localPosition = lineEndVisualOffset;
	}

    IEnumerator ChangeVisualOffset()
    {
        Vector3 direction = Vector3.zero;
        Vector3 movement = Vector3.zero;
        
        while (lineIsUp)
        {
            // This equals minus the current offset, so the pull always points back toward the
            // jig's true position.
            direction = lineEnd.transform.position - (lineEnd.transform.position + lineEndVisualOffset);

            // Scaling by the magnitude makes the restoring pull grow with the square of the
            // offset, and the random x/z term adds a small wobble.
            direction *= direction.magnitude;
            direction += new Vector3(UnityEngine.Random.value - 0.5f, 0f, UnityEngine.Random.value - 0.5f) * 0.1f;
            movement += direction * Time.deltaTime * 0.05f;
            // Capping the accumulated velocity at 0.0025 keeps the sway slow even over long
            // frames.
            movement = Vector3.ClampMagnitude(movement, 0.0025f);

            lineEndVisualOffset += movement * Time.deltaTime * 10f;

            yield return null;
        }
    }

	public override void PutDown ()
	{
		// Clearing lineIsUp ends the ChangeVisualOffset loop on its next frame.
		lineIsUp = false;
		lineEnd.MoveTo(holeCenter - Vector3.up, 1f, 0);
		lineMiddle.transform.position = lineUp + Vector3.up * 3f;
		
		// snap back
		lineStart.transform.localPosition = lineStartPosition;

		// The first move takes the jig to 1 unit under the hole centre; half a second later iTween
		// carries it to lineDown over 1.2 s and then calls PutDownComplete on the scene.
		iTween.MoveTo(lineEnd, iTween.Hash("time", 1.2f, "position", lineDown, "delay", 0.5f, "oncompletetarget", scene.gameObject, "oncomplete", "PutDownComplete"));
	}
	
	public override void PullUp(GameObject fish, bool quitScene, float delay, float fishWeight)
	{
		if(quitScene)
		{
			// Leaving the scene lifts middle and end together to 4 units above lineUp, and
			// ExitScene is called when the jig arrives.
			lineMiddle.transform.position = lineUp + Vector3.up * 1f;
			iTween.MoveTo(lineMiddle, iTween.Hash("time", 1.5f, "delay", delay, "position", lineUp + Vector3.up * 4f));
			iTween.MoveTo(lineEnd, iTween.Hash("time", 1.5f, "delay", delay, "position", lineUp + Vector3.up * 4f, "oncompletetarget", scene.gameObject, "oncomplete", "ExitScene"));
			return;																		
		}
		
		StartCoroutine(MoveLineMiddle(delay, fish != null));

		if(fish == null)
		{
			// With no fish, the jig rises 20 units and the zoom starts one second after the pull
			// delay.
			lineEnd.MoveAdd(Vector3.up * 20f, 1.5f, delay - 0.5f);
			ZoomToJig(delay + 1f);
		}
		else
		{
			lineEndVisualOffset = Vector3.zero;
			// Catch height scales with weight and fish size: weight 500 with y scale 2 ends 500 ×
			// 2 / 1000 = 1 unit above lineUp.
			lineEnd.MoveTo(lineUp + Vector3.up * fishWeight * fish.transform.localScale.y / 1000f, 2f, delay - 0.5f);
		}
	}

	private IEnumerator MoveLineMiddle(float pullUpTime, bool hasFish)
	{
		float timer = 0;
		Vector3 target = Vector3.forward;
        bool effectTrigger = true;
        float rotation = UnityEngine.Random.Range(0f, 360f);

        // The first phase runs until one second before pullUpTime, the second phase covers that
        // final second.
        while(timer < pullUpTime - 1f)
        {
			timer += Time.deltaTime;
			
            lineStart.transform.position = Vector3.Lerp(lineStart.transform.position, lineUp + Vector3.up * 10f, Time.deltaTime * 3f);

			// calculate connection point for midway line segment
			float heightPercentage = iceRimHeight;
			heightPercentage = (heightPercentage - lineEnd.transform.position.y) / (lineStart.transform.position.y - lineEnd.transform.position.y);
			
            if(hasFish)
			{
                rotation += UnityEngine.Random.Range(-50f, 50);
                // With a fish, a randomly turning horizontal target within the rim radius makes
                // the line thrash around the hole.
                target = Vector3.Lerp(target, Quaternion.Euler(0, rotation, 0) * new Vector3(UnityEngine.Random.value, 0, UnityEngine.Random.value).normalized * iceRimRadius, Time.deltaTime * 5f);
				float percentage = timer / pullUpTime;
				// The cube falloff keeps thrashing strong early and fades late: at half time the
				// multiplier is 1 - 0.125 = 0.875.
				float multiplier = 1f - percentage * percentage * percentage; 
                if(!Configure.Instance.FishFights || lineEnd.transform.position.y >= 0f) // if we'er not fighting keep height
                {
                    lineMiddle.transform.position = Vector3.Lerp(lineMiddle.transform.position, HoleCenter + target * multiplier, Time.deltaTime);
                }
				// The jig is pulled 10 units beyond the middle point, away from the rod tip, then
				// clamped horizontally to the hole radius.
				lineEnd.transform.position = Vector3.Lerp(lineEnd.transform.position, (lineMiddle.transform.position + (lineMiddle.transform.position - lineStart.transform.position).normalized * 10f), Time.deltaTime * 5f);

				Vector2 clamp = Vector2.ClampMagnitude(new Vector2(lineEnd.transform.position.x - holeCenter.x, lineEnd.transform.position.z - holeCenter.z), iceRimRadius);
				lineEnd.transform.position = new Vector3(holeCenter.x + clamp.x, lineEnd.transform.position.y, holeCenter.z + clamp.y);
			}
			else
			{
				Vector3 endCenter = lineEnd.transform.position;
				// Without a fish the jig drifts toward the hole centre more slowly for longer
				// pulls, keeping its height.
				endCenter = Vector3.Lerp(endCenter, holeCenter, Time.deltaTime * 2f / pullUpTime);
				endCenter.y = lineEnd.transform.position.y;
				lineEnd.transform.position = endCenter;
				
				lineMiddle.transform.position = Vector3.Lerp(lineEnd.transform.position, lineStart.transform.position, heightPercentage);
				
				lineMiddle.transform.position = holeCenter + Vector3.ClampMagnitude(lineMiddle.transform.position - holeCenter, iceRimRadius);
				
				lineStart.transform.position = Vector3.Lerp(lineStart.transform.position, lineUp + Vector3.up * 10f, Time.deltaTime * 3f);
			}

			yield return null;
        }

		while(timer < pullUpTime)
		{
			timer += Time.deltaTime;

			lineMiddle.transform.position = Vector3.Lerp(lineMiddle.transform.position, lineEnd.transform.position + Vector3.up * 25f, Time.deltaTime*5f);
			yield return null;
		}
		// Splash sound and ripples play once, after both phases have finished.
		if(effectTrigger)
		{
			effectTrigger = false;
			scene.audioSource.Play ();
			scene.ripples.Emit(scene.water.transform.position, .5f);
		}

		// Returns the rod tip, moved by both loops, to its stored local position.
		lineStart.transform.localPosition = lineStartPosition;
	}
	
	public override void MoveOffScreen()
	{
        lineEnd.MoveAdd(Vector3.up * 25f, 4f, 0f);
	}
	
	protected void LateUpdate()
	{
		if(!hasLineStart)
		{
			return;
		}

		// The renderer needs four positions, set in order from rod tip to jig; the visual child is
		// used so the sway offset is drawn.
		lineRenderer.SetPosition(0, lineStart.transform.position);
		lineRenderer.SetPosition(1, lineMiddle_high.transform.position);
		lineRenderer.SetPosition(2, lineMiddle.transform.position);
		lineRenderer.SetPosition(3, lineEndVisual.transform.position);

		UpdateLineWidth();
    }
}
