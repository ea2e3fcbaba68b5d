/*
 * Maintains the walkable grid for worker roles and spawns, tracks and dispatches those roles.
 * refreshAStar rebuilds nodes and the static normalList of free cells one frame after it is
 * called. The first rebuild, started from Start, also spawns the idle roles and initialises Order,
 * so roles always find a filled normalList. labour sends the nearest idle role in roleDict to a
 * building and removes that role once it arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;


public class Worker : MonoBehaviour {

	public static Worker instance = null;

	public GameObject    	__go_spine;

	public SkeletonDataAsset longmao_SkeletonData;
	public SkeletonDataAsset longmao_bei_SkeletonData;

	/// <summary>
	/// nodes is indexed [x, y] with cols by rows entries; normalList holds every non-obstacle node
	/// and is static, so it is shared and cleared on each rebuild.
	/// </summary>
	public Node[ , ] nodes{ set; get;} 		public static List<Node> normalList = new List<Node>();
	public int cols;
	public int rows;

	public List<Role> roleDict = new List<Role>();

	void Start () {
		instance = this;
		longmao_SkeletonData = Resources.Load<SkeletonDataAsset>("Builds/ProductionAnimation/longmao_SkeletonData");
		longmao_bei_SkeletonData = Resources.Load<SkeletonDataAsset>("Builds/ProductionAnimation/longmao_bei_SkeletonData");
		StartCoroutine( refreshAStar(true) );
	}

	public void refreshAStar(){
		StartCoroutine( refreshAStar(false) );
	}

	/// <summary>
	/// yield return null resumes on the next frame, so right after refreshAStar() returns, callers
	/// still see the previous grid.
	/// </summary>
	IEnumerator refreshAStar( bool first ){
		yield return null; //暂时没有发现原因 以箭头形式批量更新 此处会闪

		// With bridge status "2" the grid is 36 by 39; otherwise it is 36 by 17.
		if( UserData.instance.bridge["status"].ToString().Equals("2") ){
			cols = 36;
			rows = 39;
		}else{
			cols = 36;
			rows = 17;
		}

		nodes = null;
		normalList.Clear();
		
		nodes = new Node[ cols , rows ];
		
		for( var x=0;x<cols;x++ ){
			for( var y=0;y<rows;y++ ){
				Node node = new Node( new Vector2( x,y ) );
				nodes[x,y] = node;
			}
		}

		// Rows 17 to 20 are blocked across x 0–17 and 19–35, which leaves column 18 as the only
		// open column through that band.
		if( UserData.instance.bridge["status"].ToString().Equals("2") ){
			for( var x=0;x<=17;x++ ){
				for( var y=17;y<=20;y++ ){
					nodes[x,y].obstacle = true;
				}
			}
			for( var x=19;x<=35;x++ ){
				for( var y=17;y<=20;y++ ){
					nodes[x,y].obstacle = true;
				}
			}
		}

		// Flower positions at or beyond cols or rows are skipped.
		foreach( Vector2 pos in Adorn.instance.flowerObstacle ){
			if( pos.x < cols && pos.y < rows )
			nodes[ (int)(pos.x) , (int)(pos.y) ].obstacle = true;
		}

		foreach( string id in UserData.instance.BUILD.Keys ){
			BuildDataVo build = UserData.instance.BUILD[ id ];
			// typeId 1 buildings never block. Others mark offsets 1 to w-1 and 1 to h-1 from their
			// origin, so a 3 by 3 building at (10, 4) blocks x 11–12, y 5–6.
			if( build.typeId != 1 ){
				for( var x=1;x<build.w;x++ ){
					for( var y=1;y<build.h;y++ ){
						nodes[build.x + x,build.y + y].obstacle = true;
					}
				}
			}
		}
		
		for( var x=0;x<cols;x++ ){
			for( var y=0;y<rows;y++ ){
				if( !nodes[x,y].obstacle ){
					normalList.Add( nodes[x,y] );
				}
			}
		}

		if( first ){
			initWorker();
			Order.instance.init();
		}
	}

	private void initWorker(){
		// Spawns as many roles as UIStatus shows (workerCount - worker); zero or a negative count
		// spawns none.
		int wCount = UserData.instance.workerCount - UserData.instance.worker;
		for( int i = 0 ; i < wCount ; i++ ){
			createRole( Vector2.zero );
		}
	}

	public void createRole( Vector2 target ){

		GameObject role = GameObject.Instantiate( __go_spine );

		role.SetActive(true);

		Role RoleScript = role.AddComponent<Role>();

		role.name = "ROLE";
		
		role.transform.SetParent( this.transform );

		// Vector2.zero means no target, so a random free cell is chosen; cell (0, 0) therefore
		// cannot be requested directly.
		if( Vector2.zero.Equals( target ) ){
			// The int overload of Random.Range excludes the upper bound, so any node can be chosen.
			// An empty list makes the index invalid.
			int r = UnityEngine.Random.Range(0 , normalList.Count);
			target = normalList[r].pos;
		}

		role.transform.localPosition = Util.GridPoint( target.x , target.y , 1f , 1f );

		Util.o (role).scale ( 100 , 100 , 100 );

		RoleScript.begin();

		roleDict.Add( RoleScript );
		
	}
	
	
	public void buyRole(){

		GameObject role = GameObject.Instantiate( __go_spine );

		role.SetActive(true);
		
		Role RoleScript = role.AddComponent<Role>();
		// Marked busy here, so labour skips this role while doWork stays true.
		RoleScript.doWork = true;

		role.name = "ROLE";
		
		role.transform.SetParent( this.transform );

		// The camera position, shifted by the map offsets, goes to Util.getMouse to pick the
		// role's cell; the object is then placed 100 lower in z than that cell's grid point.
		float x = Build.instance.__go_camera.transform.localPosition.x - Const.MAP.OFFSET_X;
		float y = Build.instance.__go_camera.transform.localPosition.y - Const.MAP.OFFSET_Y;

		RoleScript.position = Util.getMouse( x , y );

		role.transform.localPosition = Util.GridPoint( RoleScript.position.x , RoleScript.position.y , 1f , 1f ) - new Vector3( 0,0, 100);
		
		Util.o (role).scale ( 100 , 100 , 100 );
		
		RoleScript.newRole();

		roleDict.Add( RoleScript );
	}

	/// <summary>
	/// Linear scan for the idle role (doWork false) nearest in world space; on a tie the earlier
	/// index is kept, and when no role is idle nothing happens.
	/// </summary>
	public void labour( BuildDataVo build ){

		int nearId = -1;
		float dis = 0;

		bool firstIdle = true;

		for( int i = 0; i < roleDict.Count ; i++ ){
			if( !roleDict[i].doWork ){

				float d = Vector3.Distance( build.go.transform.position , roleDict[i].transform.position );

				if( firstIdle ){
					firstIdle = false;
					nearId = i;
					dis = d;
				}else{
					if( d < dis ){
						nearId = i;
						dis = d;
					}
				}
			}
		}
		
		if( nearId != -1 ){
			// The role is captured by reference because roleDict can change before the callback
			// runs, which would make nearId stale. On arrival the building switches to state 2,
			// and the role object is destroyed and removed from the list.
			Role worker = roleDict[nearId];
			build.Work = roleDict[nearId];
			roleDict[nearId].doWork = true;
			roleDict[nearId].gotoPos( new Vector2( build.x , build.y ) , delegate {
				build.changeState( 2 );
				Destroy( build.Work.gameObject );
				build.Work = null;
				roleDict.Remove( worker );
			} );
		}


	}

}
