/*
 * Floating bar for placing a building on the isometric grid, either in CREATE mode for a newly
 * bought building or in MOVE mode for an existing one. show() records the building's starting
 * cell, draws a footprint grid and pops the bar in, and setPosition() then follows each drag step,
 * tinting that grid by collision and toggling the joining backgrounds of continuous buildings.
 * Submit or cancel finishes through reset(), which snaps the building keyed by
 * Build.instance.oBuildId to its grid point, ends Build's move state and hides the bar; a submit
 * also rebuilds the worker path grid.
 */
using UnityEngine;
using DG.Tweening;
using AnimationOrTween;
using System.Collections.Generic;

public class UIMoveBar : MonoBehaviour { 
	
	/// <summary>
	/// Set in Awake; other code reaches the bar only through this static reference.
	/// </summary>
	public static UIMoveBar instance = null;

	public GameObject __go_adorn;
	public GameObject __go_focus;
	public GameObject __btn_submit;
	public GameObject __btn_cancel;
	public GameObject __btn_rotate;
	public GameObject __btn_tkback;

	public const string MOVE = "UI_MOVE_BAR_MOVE";
	public const string CREATE = "UI_MOVE_BAR_CREATE";
	private Vector3 position;
	private int typeId;
	/// <summary>
	/// Cell the building occupied when show() ran; cancel restores it, and setPosition uses it to
	/// discount the building's own starting cell.
	/// </summary>
	public int ox;
	public int oy;
	private string mode;
	private string sBuildId;
	/// <summary>
	/// Result of the last collision test in setPosition; submit refuses to place the building while
	/// it is true.
	/// </summary>
	private bool isCollideState = false;
	/// <summary>
	/// Last cell handled by setPosition; -1 forces the next call to recompute.
	/// </summary>
	private float lastX = -1;
	private float lastY = -1;

	void Awake(){
		instance = this;
		// Handlers are wired once here; show() and reset() only toggle the object, so they are
		// never registered twice.
		UIEventListener.Get(__btn_submit).onClick = evt_move_submit;
		UIEventListener.Get(__btn_cancel).onClick = evt_move_cancel;
		UIEventListener.Get(__btn_rotate).onClick = evt_move_rotate;
		UIEventListener.Get(__btn_tkback).onClick = evt_move_tkback;
	}

	public void show( BuildDataVo vo , string _mode ){

		this.mode = _mode;
		// Kept as a string because UserData.instance.BUILD is looked up by string keys.
		this.sBuildId = vo.id+"";
		this.position = vo.position;
		this.typeId = vo.typeId;
		this.ox = vo.x;
		this.oy = vo.y;
		this.lastX = -1;
		this.lastY = -1;

		this.gameObject.SetActive(true);

		drawGrid( vo );

		Transform t_submit = __btn_submit.transform;
		Transform t_cancel = __btn_cancel.transform;
		Transform t_rotate = __btn_rotate.transform;
		Transform t_tkback = __btn_tkback.transform;

		// Re-enabled first because an earlier session may have hidden them.
		t_rotate.gameObject.SetActive(true);
		t_tkback.gameObject.SetActive(true);

		t_submit.localPosition = new Vector3( -90 , 0 , 0 );
		t_cancel.localPosition = new Vector3( 0 , 0 , 0 );
		t_rotate.localPosition = new Vector3( 90 , 0 , 0 );

		// Layout by typeId: by default three buttons sit at -90, 0 and 90; typeId 5 adds take-back
		// and spreads four buttons at -150, -50, 50 and 150; typeIds 1 and 2 drop rotate and
		// centre two buttons at -60 and 60.
		if( typeId != 5 ){
			t_tkback.gameObject.SetActive(false);
		}else{
			t_submit.localPosition = new Vector3( -150 , 0 , 0 );
			t_cancel.localPosition = new Vector3( -50 , 0 , 0 );
			t_rotate.localPosition = new Vector3( 50 , 0 , 0 );
			t_tkback.localPosition = new Vector3( 150 , 0 , 0 );
		}

		if( typeId == 2 || typeId == 1 ){
			t_rotate.gameObject.SetActive(false);
			t_submit.localPosition = new Vector3( -60 , 0 , 0 );
			t_cancel.localPosition = new Vector3( 60 , 0 , 0 );
		}

		// The bar sits 32 units above the building's recorded position, at z -150.
		this.transform.localPosition = new Vector3( position.x , position.y + 32 , -150 );

		// The tween component is added only on the first call and reused afterwards;
		// ResetToBeginning restarts it from half scale, so every show() replays the 0.2 second
		// pop.
		TweenScale ts = this.GetComponent<TweenScale>();

		if( ts == null ){
			ts = this.gameObject.AddComponent<TweenScale>();
		}

		ts.from = new Vector3( 0.5f ,0.5f ,0.5f );
		ts.to = new Vector3( 1f , 1f , 1f );
		ts.duration = 0.2f;
		ts.enabled = true;

		ts.ResetToBeginning();
	}

	/// <summary>
	/// Called as the building is dragged. Neighbour backgrounds and the collision tint are
	/// recomputed only when the grid cell changes. show() sets lastX and lastY to -1, so the first
	/// call of each session always recomputes.
	/// </summary>
	public void setPosition( int moveToX , int moveToY , Vector3 pos ){
		
		// The bar and the footprint grid follow the drag on every call, even when the cell has not
		// changed.
		this.transform.localPosition = pos;
		
		__go_focus.transform.localPosition = pos;
		
		if( lastX != moveToX || lastY != moveToY ){
			
			BuildDataVo build = UserData.instance.BUILD[sBuildId];

			// Only buildings with continuous == 2 join with same-staticId neighbours: Background1
			// faces x+1, Background2 faces y+1, Background3 faces y-1 and Background4 faces x-1. A
			// neighbour found at (ox, oy) is the building's own starting cell, so it does not
			// count.
			if( build.continuous == 2 ){
				if( Build.instance.getNeighbour( moveToX + 1 , moveToY , build.staticId ) != null){
					if( moveToX + 1 != this.ox || moveToY != this.oy ){
						build.go.transform.FindChild("Build/Background1").gameObject.SetActive(true);
					}else{
						build.go.transform.FindChild("Build/Background1").gameObject.SetActive(false);
					}
				}else{
					build.go.transform.FindChild("Build/Background1").gameObject.SetActive(false);
				}
				
				if( Build.instance.getNeighbour( moveToX , moveToY + 1 , build.staticId ) != null){
					if( moveToX != this.ox || moveToY + 1 != this.oy ){
						build.go.transform.FindChild("Build/Background2").gameObject.SetActive(true);
					}else{
						build.go.transform.FindChild("Build/Background2").gameObject.SetActive(false);
					}
				}else{
					build.go.transform.FindChild("Build/Background2").gameObject.SetActive(false);
				}
				
				if( Build.instance.getNeighbour( moveToX , moveToY - 1 , build.staticId ) != null){
					if( moveToX != this.ox || moveToY - 1 != this.oy ){
						build.go.transform.FindChild("Build/Background3").gameObject.SetActive(true);
					}else{
						build.go.transform.FindChild("Build/Background3").gameObject.SetActive(false);
					}
				}else{
					build.go.transform.FindChild("Build/Background3").gameObject.SetActive(false);
				}
				
				if( Build.instance.getNeighbour( moveToX - 1 , moveToY , build.staticId ) != null){
					if( moveToX - 1 != this.ox || moveToY != this.oy ){
						build.go.transform.FindChild("Build/Background4").gameObject.SetActive(true);
					}else{
						build.go.transform.FindChild("Build/Background4").gameObject.SetActive(false);
					}
				}else{
					build.go.transform.FindChild("Build/Background4").gameObject.SetActive(false);
				}
				
				// Once the building has left its starting cell, each neighbour around that cell
				// hides its background on the mirrored side, e.g. the one at ox+1 hides its
				// Background4.
				if( this.ox != moveToX || this.oy != moveToY ){
					
					string osub4 = Build.instance.getNeighbour( this.ox + 1 , this.oy , build.staticId );
					string osub3 = Build.instance.getNeighbour( this.ox , this.oy + 1 , build.staticId );
					string osub2 = Build.instance.getNeighbour( this.ox , this.oy - 1 , build.staticId );
					string osub1 = Build.instance.getNeighbour( this.ox - 1 , this.oy , build.staticId );
					
					if( osub4 != null ){UserData.instance.BUILD[osub4].go.transform.FindChild("Build/Background4").gameObject.SetActive(false);}
					if( osub3 != null ){UserData.instance.BUILD[osub3].go.transform.FindChild("Build/Background3").gameObject.SetActive(false);}
					if( osub2 != null ){UserData.instance.BUILD[osub2].go.transform.FindChild("Build/Background2").gameObject.SetActive(false);}
					if( osub1 != null ){UserData.instance.BUILD[osub1].go.transform.FindChild("Build/Background1").gameObject.SetActive(false);}
					
				}
			}

			// The tint and isCollideState are set in the same branch, so the colour shown always
			// matches what submit will check.
			SpriteRenderer[] sprites = __go_focus.GetComponentsInChildren<SpriteRenderer>();

			if( UserData.instance.isCollide( moveToX , moveToY , build.w , build.h , build.id ) ){
				this.isCollideState = true;
				for ( int i = 0; i < sprites.Length; i++) {
					sprites[i].color = new Color(255,0,0,255);
				}
			}else{
				this.isCollideState = false;
				for ( int i = 0; i < sprites.Length; i++) {
					sprites[i].color = new Color(1,1,1,1);
				}
			}
		}

		// Stored on every call, so a following call with the same cell skips the recompute.
		this.lastX = moveToX;
		this.lastY = moveToY;
	}

	/// <summary>
	/// Adds one adorn sprite per footprint cell, named x{w}y{h}. Cell (w, h) lands at ((h - w) *
	/// 64, (w + h) * 32 + 32), so w=1, h=0 gives (-64, 64) and the origin cell gives (0, 32).
	/// </summary>
	private void drawGrid( BuildDataVo vo ){
		
		clearGrid();
		
		for( int w=0;w<vo.w;w++ ){
			for( int h=0;h<vo.h;h++ ){
				
				GameObject go = GameObject.Instantiate(__go_adorn);
				common.Atlas.setName( go.GetComponent<SpriteRenderer>() , "Dibiaogezi" );

				go.name = "x" + w + "y" + h;
				
				go.transform.SetParent( __go_focus.transform );
				
				Util.o (go).pos ( ( h * Const.MAP.WIDTH / 2 ) - ( w * Const.MAP.WIDTH / 2 ) , 
				                 ( w * Const.MAP.HEIGHT / 2 ) + ( h * Const.MAP.HEIGHT / 2 ) + Const.MAP.HEIGHT / 2 , 
				                 -2 );

				Util.o (go).scale ( 100 , 100 ,1);
			}
		}
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount and the child indices stay
	/// stable during the loop; cells that drawGrid adds in the same frame sit beside the old ones
	/// until then.
	/// </summary>
	private void clearGrid(){
		for( int i = 0 ; i < __go_focus.transform.childCount ; i++){
			Destroy( __go_focus.transform.GetChild(i).gameObject );
		}
	}

	private void evt_move_submit( GameObject go ){

		// CREATE charges the price only for gold or diamond. On a shortfall or a collision it
		// shows a tip and returns with the bar still open.
		if( mode.Equals( UIMoveBar.CREATE ) ){
			if( isCollideState ){
				UIDialog.instance.tips("该位置无法放置物体");
				return;
			}
			if( Build.instance.storeCreate.priceType == Const.PRICE_TYPE.GOLD ){
				if( UserData.instance.gold < Build.instance.storeCreate.price ){
					UIDialog.instance.tips("金币不足");
					return;
				}
				UserData.instance.addGold( Build.instance.storeCreate.price * -1 );
			}else if( Build.instance.storeCreate.priceType == Const.PRICE_TYPE.DIAMOND ){
				if( UserData.instance.diamond < Build.instance.storeCreate.price ){
					UIDialog.instance.tips("钻石不足");
					return;
				}
				UserData.instance.addDiamond ( Build.instance.storeCreate.price * -1 );
			}
			// Moves the new building from the "-1" key to the next buildCount, e.g. buildCount 7
			// gives key "8" and id 8; oBuildId is pointed at the new key so reset() finds it.
			UserData.instance.buildCount++;
			string buildId = UserData.instance.buildCount.ToString();
			UserData.instance.BUILD.Add( buildId  , UserData.instance.BUILD["-1"] );
			UserData.instance.BUILD.Remove( "-1" );
			Build.instance.oBuildId = buildId;
			UserData.instance.BUILD[buildId].id = int.Parse(buildId);

			//创建一个建筑后 该建筑变为空闲状态
			if( UserData.instance.BUILD[buildId].typeId == 2 ){
				UserData.instance.BUILD[buildId].status = 3;
				UserData.instance.BUILD[buildId].etime = Util.dt2time();
			}
			
			//数据统计：购买道具 道具ID|道具类型|数量|单价|价格类型(0其它/1现金/2钻石/3金币)
			Util.Call( Const.STATISTICS.DATA_EYE_ITEM_BUY ,  
			          "B" + UserData.instance.BUILD[buildId].staticId + "|" +
			          "B" + UserData.instance.BUILD[buildId].typeId + "|" +
			          "1|" +
			          Build.instance.storeCreate.price + "|"+ 
			          Build.instance.storeCreate.priceType + "|"+ 
			          "0");

			//设置引导教学
			Guide.instance.MoveBarSubmit();
			
			// For each building key, reports TAG_BUILD with buildNum for that key's staticId,
			// along with the new building's TAG_SETBUILD count.
			foreach( string key in UserData.instance.BUILD.Keys ){
				UserData.instance.SetEvent( Task.TAG_BUILD , UserData.instance.BUILD[key].staticId , UserData.instance.buildNum( UserData.instance.BUILD[key].staticId ) );
				UserData.instance.SetEvent( Task.TAG_SETBUILD , UserData.instance.BUILD[buildId].staticId , UserData.instance.buildNum( UserData.instance.BUILD[buildId].staticId ) );
			}

		}else if( mode.Equals( UIMoveBar.MOVE ) ){
			// MOVE needs only the collision check; reset() then snaps the object to the cell
			// recorded in its data.
			if( isCollideState ){
				UIDialog.instance.tips("该位置无法放置物体");
				return;
			}
		}
		
		// If mode matches neither constant, submit goes straight to here.
		reset();
		
		clearGrid();

		// Rebuilds the path grid one frame later, so the placed footprint becomes an obstacle for
		// workers.
		Worker.instance.refreshAStar();
	}

	private void evt_move_cancel( GameObject go ){

		// Read before reset(), which clears Build.instance.oBuildId; the background block below
		// keeps using this reference.
		BuildDataVo buildData = UserData.instance.BUILD[Build.instance.oBuildId];
		
		// Restores the cell saved by show(), so reset() snaps the object back to where it started.
		buildData.x = this.ox;
		buildData.y = this.oy;

		clearGrid();

		reset();

		// A cancelled creation destroys the unplaced building, drops its entry and reopens the
		// shop dialog.
		if( mode.Equals( UIMoveBar.CREATE ) ){
			Destroy( UserData.instance.BUILD[ sBuildId ].go );
			UserData.instance.BUILD.Remove( sBuildId );
			UIDialog.instance.show( "UI_DIALOG_SHOP" );
		}

		// Re-shows this building's joining backgrounds at its restored cell and, after a move, the
		// ones of its neighbours there that the drag hid.
		if( buildData.continuous == 2 ){			
			//修改建筑背景图片
			if( Build.instance.getNeighbour( this.ox + 1 , this.oy , buildData.staticId ) != null){
				buildData.go.transform.FindChild("Build/Background1").gameObject.SetActive(true);
				if( mode.Equals( UIMoveBar.MOVE ) ){UserData.instance.BUILD[Build.instance.getNeighbour( this.ox + 1 , this.oy , buildData.staticId )].go.transform.FindChild("Build/Background4").gameObject.SetActive(true);}
			}else{
				buildData.go.transform.FindChild("Build/Background1").gameObject.SetActive(false);
			}
			
			if( Build.instance.getNeighbour( this.ox , this.oy + 1 , buildData.staticId ) != null){
				buildData.go.transform.FindChild("Build/Background2").gameObject.SetActive(true);
				if( mode.Equals( UIMoveBar.MOVE ) ){UserData.instance.BUILD[Build.instance.getNeighbour( this.ox , this.oy + 1 , buildData.staticId )].go.transform.FindChild("Build/Background3").gameObject.SetActive(true);}
			}else{
				buildData.go.transform.FindChild("Build/Background2").gameObject.SetActive(false);
			}
			
			if( Build.instance.getNeighbour( this.ox , this.oy - 1 , buildData.staticId ) != null){
				buildData.go.transform.FindChild("Build/Background3").gameObject.SetActive(true);
				if( mode.Equals( UIMoveBar.MOVE ) ){UserData.instance.BUILD[Build.instance.getNeighbour( this.ox , this.oy - 1 , buildData.staticId )].go.transform.FindChild("Build/Background2").gameObject.SetActive(true);}
			}else{
				buildData.go.transform.FindChild("Build/Background3").gameObject.SetActive(false);
			}
			
			if( Build.instance.getNeighbour( this.ox - 1 , this.oy , buildData.staticId ) != null){
				buildData.go.transform.FindChild("Build/Background4").gameObject.SetActive(true);
				if( mode.Equals( UIMoveBar.MOVE ) ){UserData.instance.BUILD[Build.instance.getNeighbour( this.ox - 1 , this.oy , buildData.staticId )].go.transform.FindChild("Build/Background1").gameObject.SetActive(true);}
			}else{
				buildData.go.transform.FindChild("Build/Background4").gameObject.SetActive(false);
			}
		}

		//设置引导教学
		Guide.instance.MoveBarCancel();
	}

	private void evt_move_rotate( GameObject go ){

		// Toggles angle between 1 and 2; any other value becomes 1 (2 → 1, 1 → 2, 0 → 1). The
		// building's rotate() then applies it.
		int angle = UserData.instance.BUILD[this.sBuildId].angle;

		UserData.instance.BUILD[this.sBuildId].angle = angle == 1 ? 2 : 1;

		UserData.instance.BUILD[this.sBuildId].rotate();
	}

	private void evt_move_tkback( GameObject go ){
		Debug.Log("evt_move_takeback");
	}

	/// <summary>
	/// Places the edited building at Util.GridPoint of its recorded x, y, w and h, stores that
	/// point as its position and ends the move session. Callers must read any oBuildId-keyed data
	/// first, because the key is cleared here.
	/// </summary>
	private void reset(){

		BuildDataVo buildData = UserData.instance.BUILD[Build.instance.oBuildId];

		Vector3 nPosition = Util.GridPoint( buildData.x , buildData.y , buildData.w , buildData.h );

		// typeId 1 buildings get an extra z of 5 on top of the grid point.
		if( buildData.typeId == 1 ){
			nPosition = nPosition + new Vector3( 0 , 0 , 5 );
		}

		UserData.instance.BUILD[Build.instance.oBuildId].go.transform.localPosition = nPosition;

		UserData.instance.BUILD[Build.instance.oBuildId].position = nPosition;
		
		Build.instance.isMove = false;
		
		Build.instance.oBuildId = null;
		
		this.gameObject.SetActive(false);
	}

}
