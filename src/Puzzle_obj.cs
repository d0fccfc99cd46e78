/*
 * A draggable jigsaw piece. Start builds a material for this piece from its sprite and one alpha
 * mask, and Update reads mouse or single-touch input on every unpaused frame. Upd registers the
 * piece with the field when the pointer is over it, and SetMove marks it as held; while held it
 * follows the pointer plus the grab offset, clamped to the field. On release, UpdJoin links it to
 * any listed neighbour whose edge lies within tolerance, setting the Has flags on both sides.
 * Joined pieces act as a group: SetDeltaMouse, SetMove, SetPos and SetOrderId recurse through the
 * Has links, and the GetCount methods measure the group's extent so the whole group stays inside
 * the field.
 */
using UnityEngine;
using System;
public class Puzzle_obj : MonoBehaviour {
	public SpriteRenderer SR;
	public Sprite Sp;
	public Texture[] Alphas;
	public Shader shader;
	private bool isDown = false;
	public Puzzle_Field Field;

	/// <summary>
	/// UpdPoints scales the sprite bounds by these factors and by k_xy, which sets the corner box
	/// used for hit tests, joining and clamping.
	/// </summary>
	public float k_x = 1;
	public float k_y = 1;

	[Space(20)]
	[Range(0,15)]
	public int IndexMask;

	/// <summary>
	/// These are the pieces that can be joined to each side of this one; a null reference means
	/// there is no neighbour on that side, and UpdJoin joins only these references.
	/// </summary>
	public Puzzle_obj PzTop;
	public Puzzle_obj PzBottom;
	public Puzzle_obj PzLeft;
	public Puzzle_obj PzRight;

	/// <summary>
	/// Set when two presses on an unjoined piece come within max_delta_time; the next held frame
	/// then rotates the piece instead of dragging it.
	/// </summary>
	bool isPovorot = false;
	bool isSetMove = false;
	/// <summary>
	/// These guards stop SetPos recursion, so each piece is clamped once and each direction is
	/// visited once per release; every press clears them.
	/// </summary>
	bool isSetNewPos = false;
	bool isSetNewPos_TOP = false;
	bool isSetNewPos_BOTTOM = false;
	bool isSetNewPos_LEFT = false;
	bool isSetNewPos_RIGHT = false;
	/// <summary>
	/// Offset from the pointer to the piece centre, taken at grab time, so the piece does not jump
	/// to sit under the pointer.
	/// </summary>
	Vector2 delta_mousPos = Vector2.zero;

	float old_time = 0;
	float max_delta_time = 0.3f;

	/// <summary>
	/// Set to true only through the SetPz methods and never cleared here, so a join is permanent.
	/// </summary>
	private bool HasPzTop = false;
	private bool HasPzBottom = false;
	private bool HasPzLeft = false;
	private bool HasPzRight = false;

	private const float k_xy = 0.6484375f;

	/// <summary>
	/// With positive sizes, p1 is the top-right corner, p2 bottom-right, p3 bottom-left and p4
	/// top-left.
	/// </summary>
	public Vector3 p1,p2,p3,p4;
	/// <summary>
	/// Visited mark for the GetCount traversals; SetNewPos calls Field.ResetGetCount before each
	/// traversal.
	/// </summary>
	public bool isGetCount = false;

	Settings settings;
	/// <summary>
	/// Rotation option read from Settings; when it is off, Start resets the rotation and a double
	/// press rotates nothing.
	/// </summary>
	bool IsPovorot_puzzle = false;
	// Use this for initialization
	void Start () {
		settings = Settings.Instance();
		IsPovorot_puzzle = settings.GetPovorot();
		if(!IsPovorot_puzzle)
			transform.rotation = Quaternion.identity;

		SR.sprite = Sp;
		// Each piece gets its own Material instance, so the sharedMaterial calls below change only
		// this piece.
		SR.material = new Material(shader);

		SR.sharedMaterial.SetTexture("_MainTex",Sp.texture);
		SR.sharedMaterial.SetTextureOffset("_MainTex", Vector2.zero);
        SR.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1, 1));

		SR.sharedMaterial.SetTexture("_Alpha",Alphas[IndexMask]);
		SR.sharedMaterial.SetTextureOffset("_Alpha", Vector2.zero);
        SR.sharedMaterial.SetTextureScale("_Alpha", new Vector2(1, 1));

		UpdPoints();
	}
	
	// Update is called once per frame
	void Update () {
		if(!Field.GetPause()){
			bool isMouseDown = false;
			bool isMouseUp = false;

	       // The mouse counts only when there are no touches, and exactly one touch stands in for
	       // it through its Began and Ended phases; two or more touches register neither a press
	       // nor a release.
	       if (Input.touchCount == 0 && Input.GetMouseButtonDown(0))
	       isMouseDown = true;

	       if (Input.touchCount == 1) {
	              if (Input.GetTouch(0).phase == TouchPhase.Began) {
	                  isMouseDown = true;
	              }
	       }

	       if (Input.touchCount == 0 && Input.GetMouseButtonUp(0))
	       isMouseUp = true;

	       if (Input.touchCount == 1) {
	              if (Input.GetTouch(0).phase == TouchPhase.Ended) {
	                  isMouseUp = true;
	              }
	       }

			// Example: presses at 1.00 s and 1.25 s are 0.25 s apart, which is within 0.3, so
			// isPovorot becomes true; joined pieces never update old_time.
			if(isMouseDown){
				if(!HasPzTop && !HasPzBottom && !HasPzLeft && !HasPzRight){
					float new_time = Time.time;

					if (Mathf.Abs(new_time - old_time) <= max_delta_time) {
						isPovorot = true;
					}else{
						isPovorot = false;
					}

					old_time = new_time;
				}
			}

			if(isMouseDown){
				isSetNewPos = false;
				isSetNewPos_TOP = false;
				isSetNewPos_BOTTOM = false;
				isSetNewPos_LEFT = false;
				isSetNewPos_RIGHT = false;
			}

			// Releasing a held piece ends the drag, notifies the field, tries to join, then
			// clamps; a release on a piece that is not held only clears isSetMove and clamps it.
			if(isDown && isMouseUp){
				 isDown = false;
				 isSetMove = false;
				 Field.NotMove();

				 UpdJoin();
				 SetNewPos(transform.position);
			}else if(isMouseUp){
				isSetMove = false;
				SetNewPos(transform.position);
			}

	        if (isDown && !isPovorot) {

	        Vector3 WP;

	        // The second camera in Camera.allCameras converts the screen position to world space;
	        // z keeps the piece's own depth.
	        if(Input.touchCount == 1)
	        WP = Camera.allCameras[1].ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y));
	        else WP = Camera.allCameras[1].ScreenToWorldPoint(Input.mousePosition); 
	                 
	        Vector3 newPos = new Vector3(WP.x, WP.y, transform.position.z) + new Vector3(delta_mousPos.x,delta_mousPos.y,0);
            SetNewPos(newPos);
	        } 
	        else if (isDown && isPovorot) {
        		// Gives one 90-degree turn per double press, and only while the piece is still
        		// unjoined; the press then ends the hold for this frame.
        		if(IsPovorot_puzzle && !HasPzTop &&  !HasPzBottom &&  !HasPzLeft &&  !HasPzRight){
	        		transform.Rotate(Vector3.back, 90);
        		}
	            isSetMove = false;
	            isPovorot = false;     
                Field.YesMove();
	        }

			// Refreshes the corners every frame so that Upd hit tests and neighbours' joins use
			// the current position.
			UpdPoints();
		}
	}

	/// <summary>
	/// Tolerance is 20% of the piece size. Example: with width p1.x - p3.x = 2 and centre x = 5,
	/// delta_x = 0.4 and a top neighbour's centre must lie in [4.6, 5.4]. Joining needs both pieces
	/// within 45 degrees of upright, and both are snapped upright even if no join follows.
	/// </summary>
	void UpdJoin(){
		float delta_x = (p1.x - p3.x)*0.2f;
		float delta_y = (p1.y - p3.y)*0.2f;

		float min_x = (p3.x+p1.x)/2 - delta_x;
		float max_x = (p3.x+p1.x)/2 + delta_x;
		float min_y = (p3.y+p1.y)/2 - delta_y;
		float max_y = (p3.y+p1.y)/2 + delta_y;

		bool isNotRotationObj = false;

		int sortingOrder = SR.sortingOrder;

		// Euler z is reported in 0..360, so near-upright angles show up both near 0 and near 360.
		if (transform.rotation.eulerAngles.z <= 45 || transform.rotation.eulerAngles.z >= 315){
			isNotRotationObj = true;
			transform.rotation = Quaternion.identity;
		}

		if(!HasPzTop && PzTop != null && isNotRotationObj){

			float top_center_x = (PzTop.p1.x + PzTop.p3.x)/2;

			bool isNoPovorotTop = false;

			if (PzTop.transform.rotation.eulerAngles.z <= 45 || PzTop.transform.rotation.eulerAngles.z >= 315){
					isNoPovorotTop = true;
					PzTop.transform.rotation = Quaternion.identity;
			}

			// The top neighbour's bottom edge must lie within delta_y of this piece's top edge,
			// and its centre must be horizontally aligned with this piece's centre.
			if(PzTop.p3.y >= p1.y-delta_y && PzTop.p3.y <= p1.y+delta_y && top_center_x >= min_x && top_center_x <= max_x && isNoPovorotTop){
				SetPzTop();
				PzTop.SetPzBottom();

				// The joined neighbour and its group adopt this piece's draw order so the group
				// renders at one depth.
				PzTop.SetOrderId(sortingOrder);
			}
		}

		if(!HasPzBottom && PzBottom != null && isNotRotationObj){

			float bottom_center_x = (PzBottom.p1.x + PzBottom.p3.x)/2;

			bool isNoPovorotBottom = false;

			if (PzBottom.transform.rotation.eulerAngles.z <= 45 || PzBottom.transform.rotation.eulerAngles.z >= 315){
					isNoPovorotBottom = true;
					PzBottom.transform.rotation = Quaternion.identity;
			}

			// This mirrors the top case: the bottom neighbour's top edge must meet this piece's
			// bottom edge.
			if(PzBottom.p1.y >= p3.y-delta_y && PzBottom.p1.y <= p3.y+delta_y && bottom_center_x >= min_x && bottom_center_x <= max_x && isNoPovorotBottom){
				SetPzBottom();
				PzBottom.SetPzTop();
				PzBottom.SetOrderId(sortingOrder);
			}	
		}

		if(!HasPzLeft && PzLeft != null && isNotRotationObj){

			float left_center_y = (PzLeft.p1.y + PzLeft.p3.y)/2;

			bool isNoPovorotLeft = false;

			if (PzLeft.transform.rotation.eulerAngles.z <= 45 || PzLeft.transform.rotation.eulerAngles.z >= 315){
					isNoPovorotLeft = true;
					PzLeft.transform.rotation = Quaternion.identity;
			}

			// The left neighbour is tested on its p1.x against this piece's p3.x, with its centre
			// vertically aligned.
			if(left_center_y >= min_y && left_center_y <= max_y && PzLeft.p1.x >= p3.x-delta_x && PzLeft.p1.x <= p3.x+delta_x && isNoPovorotLeft){
				SetPzLeft();
				PzLeft.SetPzRight();
				PzLeft.SetOrderId(sortingOrder);
			}
		}

		if(!HasPzRight && PzRight != null && isNotRotationObj){

			float right_center_y = (PzRight.p1.y + PzRight.p3.y)/2;

			bool isNoPovorotRight = false;

			if (PzRight.transform.rotation.eulerAngles.z <= 45 || PzRight.transform.rotation.eulerAngles.z >= 315){
					isNoPovorotRight = true;
					PzRight.transform.rotation = Quaternion.identity;
			}

			if(right_center_y >= min_y && right_center_y <= max_y && PzRight.p3.x >= p1.x-delta_x && PzRight.p3.x <= p1.x+delta_x && isNoPovorotRight){
				SetPzRight();
				PzRight.SetPzLeft();
				PzRight.SetOrderId(sortingOrder);
			}
		}

        // SetPos places every newly joined neighbour exactly one piece size from this piece,
        // closing any gap left by the tolerance.
        SetPos(transform.position);
	}

	/// <summary>
	/// Bounds start as the field rectangle shrunk by half a piece and are then shrunk by whole
	/// pieces for the group's extent in each direction. Example: with half-height 0.5 and two rows
	/// joined above, the maximum y drops by 0.5 + 2 × 1.0 = 2.5.
	/// </summary>
	void SetNewPos(Vector3 new_pos){
		UpdPoints();

		float delta_x = (p1.x - p3.x)/2;
		float delta_y =(p1.y - p3.y)/2;

		Vector2 minPos = Field.GetMinPos();
		Vector2 maxPos = Field.GetMaxPos();

		minPos = new Vector2(minPos.x + delta_x,minPos.y + delta_y);
		maxPos = new Vector2(maxPos.x - delta_x,maxPos.y - delta_y);

		// Each GetCount traversal skips pieces already marked, so the marks must be cleared before
		// each direction.
		Field.ResetGetCount();

		maxPos = new Vector2(maxPos.x,maxPos.y - delta_y*2 * GetCountTop());
		Field.ResetGetCount();

		minPos = new Vector2(minPos.x,minPos.y + delta_y*2 * GetCountBottom());
		Field.ResetGetCount();

		minPos = new Vector2(minPos.x + delta_x*2 * GetCountLeft(),minPos.y);
		Field.ResetGetCount();

		maxPos = new Vector2(maxPos.x - delta_x*2 * GetCountRight(),maxPos.y);

		transform.position = new Vector3(Mathf.Clamp(new_pos.x, minPos.x, maxPos.x),
		                                              Mathf.Clamp(new_pos.y, minPos.y, maxPos.y),
		                                              new_pos.z);
	}

	/// <summary>
	/// The corners are the position plus or minus half the scaled sprite size; rotation is ignored,
	/// so the box is always axis-aligned.
	/// </summary>
	public void UpdPoints(){
		p1 = transform.position + new Vector3(Sp.bounds.size.x*k_x,Sp.bounds.size.y*k_y,0)/2*k_xy;
		p2 = transform.position + new Vector3(Sp.bounds.size.x*k_x,-Sp.bounds.size.y*k_y,0)/2*k_xy;
		p3 = transform.position + new Vector3(-Sp.bounds.size.x*k_x,-Sp.bounds.size.y*k_y,0)/2*k_xy;
		p4 = transform.position + new Vector3(-Sp.bounds.size.x*k_x,Sp.bounds.size.y*k_y,0)/2*k_xy;
	}

	/// <summary>
	/// Does nothing while the piece is already grabbed; the hit test includes the edges of the p3
	/// to p1 box.
	/// </summary>
	public void Upd(Vector3 pos_v3){

		// pos_v3 = позиция мыши
		if(!isSetMove){
			if( p3.x <= pos_v3.x && p1.x >= pos_v3.x &&
			  p3.y <= pos_v3.y && p1.y >= pos_v3.y ){
				SetDeltaMouse(pos_v3);
				Field.AddMovePuzzle(gameObject);
			}
		}
	}

	/// <summary>
	/// Each piece in the group stores its own offset from the same pointer, so the group keeps its
	/// shape while dragged. isSetMove is set before recursing, which ends cycles.
	/// </summary>
	public void SetDeltaMouse(Vector3 pos_v3){
		// pos_v3 = позиция мыши
		delta_mousPos = transform.position - pos_v3;
		isSetMove = true;

		if(HasPzTop && PzTop != null)
			if(!PzTop.GetSetMove())
				{
					PzTop.SetDeltaMouse(pos_v3);
				}
		if(HasPzBottom && PzBottom != null)
			if(!PzBottom.GetSetMove())
				{
					PzBottom.SetDeltaMouse(pos_v3);
				}
		if(HasPzLeft && PzLeft != null)
			if(!PzLeft.GetSetMove())
				{
					PzLeft.SetDeltaMouse(pos_v3);
				}
		if(HasPzRight && PzRight != null)
			if(!PzRight.GetSetMove())
				{
					PzRight.SetDeltaMouse(pos_v3);
				}
	}

	/// <summary>
	/// isDown is set before recursing, so each group member is visited once even though the links
	/// point both ways.
	/// </summary>
	public void SetMove(){
		isDown = true;

		if(HasPzTop && PzTop != null)
			if(!PzTop.GetDown())
			PzTop.SetMove();

		if(HasPzBottom && PzBottom != null)
			if(!PzBottom.GetDown())
			PzBottom.SetMove();

		if(HasPzLeft && PzLeft != null)
			if(!PzLeft.GetDown())
			PzLeft.SetMove();

		if(HasPzRight && PzRight != null)
			if(!PzRight.GetDown())
			PzRight.SetMove();
	}

	public bool GetSetMove(){
		return isSetMove;
	}

	public bool GetDown(){
		return isDown;
	}

	public void SetPzTop(){
		HasPzTop = true;
	}

	public void SetPzBottom(){
		HasPzBottom = true;
	}

	public void SetPzLeft(){
		HasPzLeft = true;
	}

	public void SetPzRight(){
		HasPzRight = true;
	}

	public bool GetPzTop(){
		return HasPzTop;
	}

	public bool GetPzBottom(){
		return HasPzBottom;
	}

	public bool GetPzLeft(){
		return HasPzLeft;
	}

	public bool GetPzRight(){
		return HasPzRight;
	}

	/// <summary>
	/// Returns true when every side that has a neighbour is joined and no side without one is
	/// flagged.
	/// </summary>
	public bool HasAllJoin(){

		bool _HasPzTop = ((HasPzTop && PzTop != null) || (!HasPzTop && PzTop == null))?true:false;
		bool _HasPzBottom = ((HasPzBottom && PzBottom != null) || (!HasPzBottom && PzBottom == null))?true:false;
		bool _HasPzLeft = ((HasPzLeft && PzLeft != null) || (!HasPzLeft && PzLeft == null))?true:false;
		bool _HasPzRight = ((HasPzRight && PzRight != null) || (!HasPzRight && PzRight == null))?true:false;

		return (_HasPzTop && _HasPzBottom && _HasPzLeft && _HasPzRight)?true:false;
	}

	/// <summary>
	/// Only the first call on a piece clamps it through SetNewPos; each unvisited joined neighbour
	/// is then placed one piece size from this centre at z 0, and the call recurses.
	/// </summary>
	public void SetPos(Vector3 new_pos){

		if(!isSetNewPos){
        SetNewPos(new_pos);
		isSetNewPos = true;
		}

		UpdPoints();

		float delta_x = p1.x - p3.x;
		float delta_y = p1.y - p3.y;

		float center_x = (p3.x+p1.x)/2;
		float center_y = (p3.y+p1.y)/2;

        if(!isSetNewPos_TOP && HasPzTop && PzTop != null){
        	isSetNewPos_TOP = true;
        	PzTop.SetPos(new Vector3(center_x,center_y + delta_y,0));
        }

        if(!isSetNewPos_BOTTOM && HasPzBottom && PzBottom != null){
        	isSetNewPos_BOTTOM = true;
        	PzBottom.SetPos(new Vector3(center_x,center_y - delta_y,0));
        }

        if(!isSetNewPos_LEFT && HasPzLeft && PzLeft != null){
        	isSetNewPos_LEFT = true;
        	PzLeft.SetPos(new Vector3(center_x - delta_x,center_y,0));
        }

        if(!isSetNewPos_RIGHT && HasPzRight && PzRight != null){
        	isSetNewPos_RIGHT = true;
        	PzRight.SetPos(new Vector3(center_x + delta_x,center_y,0));
        }
	}

	/// <summary>
	/// Counts how many rows of the group lie above this piece: moving up adds 1, moving down
	/// subtracts 1, moving sideways adds nothing, and the largest branch wins. Example: two pieces
	/// stacked above this one give 1 + (1 + 0) = 2, and a lone piece gives 0.
	/// </summary>
	public int GetCountTop(){
		int _CountLeft = 0;
		int _CountTop = 0;
		int _CountRight = 0;
		int _CountBottom = 0;

		isGetCount = true;

		if(HasPzLeft && PzLeft != null && !PzLeft.isGetCount)
		_CountLeft = PzLeft.GetCountTop();

		if(HasPzTop && PzTop != null && !PzTop.isGetCount)
		_CountTop = 1 + PzTop.GetCountTop();

		if(HasPzRight && PzRight != null && !PzRight.isGetCount)
		_CountRight = PzRight.GetCountTop();

		if(HasPzBottom && PzBottom != null && !PzBottom.isGetCount)
		_CountBottom = PzBottom.GetCountTop()-1;

		int _a = (_CountLeft > _CountRight)?_CountLeft:_CountRight;
		int _b = (_CountTop > _CountBottom)?_CountTop:_CountBottom;

		return (_b > _a)?_b:_a;
	}

	/// <summary>
	/// This mirrors GetCountTop, counting rows below this piece.
	/// </summary>
	public int GetCountBottom(){
		int _CountLeft = 0;
		int _CountTop = 0;
		int _CountRight = 0;
		int _CountBottom = 0;

		isGetCount = true;

		if(HasPzLeft && PzLeft != null && !PzLeft.isGetCount)
		_CountLeft = PzLeft.GetCountBottom();

		if(HasPzBottom && PzBottom != null && !PzBottom.isGetCount)
		_CountBottom = 1 + PzBottom.GetCountBottom();

		if(HasPzRight && PzRight != null && !PzRight.isGetCount)
		_CountRight = PzRight.GetCountBottom();

		if(HasPzTop && PzTop != null && !PzTop.isGetCount)
		_CountTop = PzTop.GetCountBottom()-1;

		int _a = (_CountLeft > _CountRight)?_CountLeft:_CountRight;
		int _b = (_CountTop > _CountBottom)?_CountTop:_CountBottom;

		return (_b > _a)?_b:_a;
	}

	/// <summary>
	/// The same scheme counts columns to the left: moving left adds 1 and moving right subtracts 1.
	/// </summary>
	public int GetCountLeft(){
		int _CountLeft = 0;
		int _CountTop = 0;
		int _CountRight = 0;
		int _CountBottom = 0;

		isGetCount = true;

		if(HasPzTop && PzTop != null && !PzTop.isGetCount)
		_CountTop = PzTop.GetCountLeft();

		if(HasPzLeft && PzLeft != null && !PzLeft.isGetCount)
		_CountLeft = 1 + PzLeft.GetCountLeft();

		if(HasPzBottom && PzBottom != null && !PzBottom.isGetCount)
		_CountBottom = PzBottom.GetCountLeft();

		if(HasPzRight && PzRight != null && !PzRight.isGetCount)
		_CountRight = PzRight.GetCountLeft()-1;

		int _a = (_CountTop > _CountBottom)?_CountTop:_CountBottom;
		int _b = (_CountLeft > _CountRight)?_CountLeft:_CountRight;

		return (_b > _a)?_b:_a;
	}

	/// <summary>
	/// This mirrors GetCountLeft, counting columns to the right.
	/// </summary>
	public int GetCountRight(){
		int _CountLeft = 0;
		int _CountTop = 0;
		int _CountRight = 0;
		int _CountBottom = 0;

		isGetCount = true;

		if(HasPzTop && PzTop != null && !PzTop.isGetCount)
		_CountTop = PzTop.GetCountRight();

		if(HasPzRight && PzRight != null && !PzRight.isGetCount)
		_CountRight = 1 + PzRight.GetCountRight();

		if(HasPzBottom && PzBottom != null && !PzBottom.isGetCount)
		_CountBottom = PzBottom.GetCountRight();

		if(HasPzLeft && PzLeft != null && !PzLeft.isGetCount)
		_CountLeft = PzLeft.GetCountRight()-1;

		int _a = (_CountTop > _CountBottom)?_CountTop:_CountBottom;
		int _b = (_CountLeft > _CountRight)?_CountLeft:_CountRight;

		return (_b > _a)?_b:_a;
	}

	/// <summary>
	/// Recursion stops at pieces that already have id_sort, so cycles in the group end.
	/// </summary>
	public void SetOrderId(int id_sort){
		SR.sortingOrder = id_sort;

		if(HasPzTop && PzTop != null && PzTop.SR.sortingOrder != id_sort)
		PzTop.SetOrderId(id_sort);
		if(HasPzBottom && PzBottom != null && PzBottom.SR.sortingOrder != id_sort)
		PzBottom.SetOrderId(id_sort);
		if(HasPzLeft && PzLeft != null && PzLeft.SR.sortingOrder != id_sort)
		PzLeft.SetOrderId(id_sort);
		if(HasPzRight && PzRight != null && PzRight.SR.sortingOrder != id_sort)
		PzRight.SetOrderId(id_sort);
	}

}
