/*
 * Drives a worker figure over a grid of nodes from Worker.instance. It searches a path with A*
 * over four neighbours, turns the grid cells into local points and tweens along them with DOTween.
 * findPath wanders to random entries of Worker.normalList and keeps looping through wanderAgain.
 * gotoPos only raises flags; doMove reads them at the next waypoint and replans, toward the job
 * target with findYield or, on cancel, back to wandering. position holds the worker's grid cell
 * and is updated each time a walk stops. newRole plays an arrival walk and the huanhu animation
 * before the first wander.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using Spine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using AnimationState = Spine.AnimationState;

public class Role : MonoBehaviour
{
	public SkeletonAnimation skeleton;

	

	public Vector2 position = new Vector2();

	/// <summary>
	/// _callback and _target hold the job set by gotoPos until doMove hands it to findYield.
	/// </summary>
	private RoleDelegate _callback;
	private Vector2 _target;
	/// <summary>
	/// _gotoLabour and _cancelWork are requests that doMove reads at each waypoint past the first,
	/// so a worker acts on them only while walking.
	/// </summary>
	public bool _gotoLabour;
	public bool _cancelWork;
	public bool doWork;
	/// <summary>
	/// True during the newRole arrival; while set, setRotation leaves the asset and the facing
	/// alone.
	/// </summary>
	private bool isNew;
	
	void Awake () {
		skeleton = GetComponent<SkeletonAnimation>();
	}

	public Node[,] nodes { get; set; }
	
	/// <summary>
	/// Wander step: picks a random target from Worker.normalList and walks there, then repeats
	/// through wanderAgain.
	/// </summary>
	private IEnumerator findPath() {
		yield return null;
		if(skeleton.AnimationName != "yidong"){
			skeleton.AnimationName = "yidong";
			skeleton.Reset();
		}
		// Fills nodes from Worker.instance.nodes and calls reset on each, so the search starts
		// from reset nodes.
		nodes = new Node[Worker.instance.cols, Worker.instance.rows];
		for (int x = 0; x < Worker.instance.cols; x++) {
			for (int y = 0; y < Worker.instance.rows; y++) {
				nodes[x, y] = Worker.instance.nodes[x, y];
				nodes[x, y].reset();
			}
		}
		// The int upper bound is exclusive, so every entry of normalList can be chosen.
		int rd = UnityEngine.Random.Range(0,Worker.normalList.Count);
		Vector2 target = Worker.normalList[rd].pos;
		PriorityQueue openList = new PriorityQueue();
		// A negative cell would index outside the grid, so it is clamped to 0.
		if(position.x < 0){
			position.x = 0;
		}
		if(position.y < 0){
			position.y = 0; 
		}
		Node start = nodes[(int)position.x,(int)position.y];
		Node goal = nodes[(int)target.x,(int)target.y];
		openList.Push(start);
		start.nodeTotalCost = 0.0f;
		// estimatedCost is the cost so far plus the straight-line distance to the goal; the start
		// has 0 so far.
		start.estimatedCost = HeuristicEstimateCost(start.pos, goal.pos);

		PriorityQueue closeList = new PriorityQueue();
		Node node = null;
		int expanded = 0;
		while (openList.Length != 0) {
			node = openList.First();
			if (node.pos == goal.pos) {
				break;
			}

			// After 200 expansions the search stops, and the walk goes to the last node taken from
			// openList instead of the goal.
			if(expanded >= 200){
				break;
			}

            ArrayList neighbours = new ArrayList();
            GetNeighbour(node.pos, neighbours);
			for (int i = 0; i < neighbours.Count; i++)
            {
				Node neighbourNode = (Node)(neighbours[i]);
				if (!closeList.Contains(neighbourNode))
				{
					// Neighbours are one cell apart, so each step costs 1 and the distance
					// estimate never overestimates.
					float cost = HeuristicEstimateCost(node.pos, neighbourNode.pos);
					float totalCost = node.nodeTotalCost + cost;
					float neighbourNodeEstCost = HeuristicEstimateCost(neighbourNode.pos,goal.pos);
					// A node already open keeps its costs and parent unless this route is shorter.
					if (openList.Contains(neighbourNode) && neighbourNode.nodeTotalCost <= totalCost) {
						continue;
					}
					neighbourNode.nodeTotalCost = totalCost;
					neighbourNode.parent = node;
					neighbourNode.estimatedCost = totalCost + neighbourNodeEstCost;
					if (!openList.Contains(neighbourNode)) {
						openList.Push(neighbourNode);
					}
				}
			}
			// The expanded node goes to closeList, so it is never expanded again.
			closeList.Push(node);
			openList.Remove(node);
			expanded ++;
		}
		ArrayList cells = new ArrayList();
		// Following parent back from the last node and then reversing gives the cells start-first;
		// RemoveAt(0) drops the cell the worker stands on.
		while (node != null){
			cells.Add(node.pos);
			node = node.parent;
		}
		cells.Reverse();
		cells.RemoveAt(0);
		Vector3[] path = new Vector3[cells.Count];
		for (int i = 0; i < cells.Count; i++) {
			Vector2 pos = (Vector2)cells[i];
			// Each cell becomes a local point through Util.GridPoint, shifted by -1 on z.
			path[i] = Util.GridPoint(pos.x, pos.y, 1f, 1f) - new Vector3(0, 0, 1);
		}
		// An empty path means the worker already stands on the chosen cell. wanderAgain starts a
		// new coroutine, which waits a frame before searching again.
		if (path.Length <= 0) {
			wanderAgain ();
		} else {
			// Wandering takes 1.2 seconds per cell; for example, 5 cells take 6 seconds.
			doMove (path, path.Length * 1.2f, delegate {
				wanderAgain();
			}) ;
		}
	}
	
	/// <summary>
	/// Job step: same search toward a fixed target with no iteration cap; _callback runs only if
	/// the goal was reached, at once when the worker already stands on it; an unreachable goal
	/// sends the worker back to wandering.
	/// </summary>
	private IEnumerator findYield(Vector2 target) {
		yield return null;
		Debug.Log ("findYield: " + target);
		if(skeleton.AnimationName != "run"){
			skeleton.AnimationName = "run";
			skeleton.Reset();
		}
		nodes = new Node[Worker.instance.cols, Worker.instance.rows];
		for (int x = 0; x < Worker.instance.cols; x++) {
			for (int y = 0; y < Worker.instance.rows; y++) {
				nodes[x, y] = Worker.instance.nodes[x, y];
				nodes[x, y].reset();
			}
		}
		PriorityQueue openList = new PriorityQueue();
		if(position.x < 0){
			position.x = 0;
		}
		if(position.y < 0){
			position.y = 0; 
		}
		Node start = nodes[(int)position.x,(int)position.y];
		Node goal = nodes[(int)target.x,(int)target.y];
		openList.Push(start);
		start.nodeTotalCost = 0.0f;
		start.estimatedCost = HeuristicEstimateCost(start.pos, goal.pos);
		
		PriorityQueue closeList = new PriorityQueue();
		Node node = null;
		
		while (openList.Length != 0) {
			node = openList.First();
			if (node.pos == goal.pos) {
				Debug.Log(node.pos + " == " + goal.pos);
				break;
			}
			
			ArrayList neighbours = new ArrayList();
			GetNeighbour(node.pos, neighbours);
			for (int i = 0; i < neighbours.Count; i++)
			{
				Node neighbourNode = (Node)(neighbours[i]);
				if (!closeList.Contains(neighbourNode))
				{
					float cost = HeuristicEstimateCost(node.pos, neighbourNode.pos);
					float totalCost = node.nodeTotalCost + cost;
					float neighbourNodeEstCost = HeuristicEstimateCost(neighbourNode.pos,goal.pos);
					if (openList.Contains(neighbourNode) && neighbourNode.nodeTotalCost <= totalCost) {
						continue;
					}
					neighbourNode.nodeTotalCost = totalCost;
					neighbourNode.parent = node;
					neighbourNode.estimatedCost = totalCost + neighbourNodeEstCost;
					if (!openList.Contains(neighbourNode)) {			
						openList.Push(neighbourNode);
					}
				}
			}
			closeList.Push(node);
			openList.Remove(node);
		}
		// If openList runs dry without the goal, node is the last one expanded, so this test
		// catches an unreachable target.
		if (node.pos != target) {
			Debug.Log ("没有找到");
			StartCoroutine (findPath());
		}else {
			ArrayList cells = new ArrayList();
			while (node != null){
				cells.Add(node.pos);
				node = node.parent;
			}
			cells.Reverse();
			cells.RemoveAt(0);
			Vector3[] path = new Vector3[cells.Count];
			for (int i = 0; i < cells.Count; i++) {
				Vector2 pos = (Vector2)cells[i];
				path[i] = Util.GridPoint(pos.x, pos.y, 1f, 1f) - new Vector3(0, 0, 1);
			}
			if(path.Length <= 0){
				Debug.Log("path.Length <= 0");
				// The worker already stands on the target, so the job callback runs at once.
				_callback();
			}else{
				// Job walks are faster than wandering: 0.4 seconds per cell.
				doMove(path, path.Length * 0.4f, delegate {
					_callback();
				}) ;
			}
		}
	}

	/// <summary>
	/// Checks left, right, up and down, in that order, with no diagonals.
	/// </summary>
	private void GetNeighbour(Vector2 pos, ArrayList neighbours) {
		int col = (int)pos.x;
		int row = (int)pos.y;
		int neighbourCol = 0; 
		int neighbourRow = 0;	
		neighbourCol = col - 1; 
		neighbourRow = row;	
		AssignNeighbour(neighbourCol, neighbourRow, neighbours);
		neighbourCol = col + 1; 
		neighbourRow = row;	
		AssignNeighbour(neighbourCol, neighbourRow, neighbours);
		neighbourCol = col;   
		neighbourRow = row + 1;
		AssignNeighbour(neighbourCol, neighbourRow, neighbours);
		neighbourCol = col;   
		neighbourRow = row - 1;
		AssignNeighbour(neighbourCol, neighbourRow, neighbours);
	}
	
	private void AssignNeighbour(int col, int row, ArrayList neighbours) {
		// Cells outside the grid, or marked as obstacle, are skipped.
		if (col >= 0 && row >= 0 && col < Worker.instance.cols && row < Worker.instance.rows)
		{
			Node neighbour = nodes[col, row];
			if (!neighbour.obstacle)
				neighbours.Add(neighbour);
		}
	}
	
	/// <summary>
	/// Returns the chain of nodes from the search root to node, root first.
	/// </summary>
	private ArrayList CalculatePath(Node node) {
		ArrayList list = new ArrayList();
		while (node != null)
		{
			list.Add(node);
			node = node.parent; 
		}
		list.Reverse();
		return list;
	}
	
	/// <summary>
	/// Straight-line distance between two grid cells.
	/// </summary>
	private float HeuristicEstimateCost(Vector2 curPos, Vector2 goalPos) {
		return (curPos - goalPos).magnitude;
	}

	public void begin(){
		changeAvatar ();
		// The map offsets, with 32 more on y, map the local position back into grid space for
		// Util.getMouse; doMove uses the same offsets.
		position = Util.getMouse (transform.localPosition.x - Const.MAP.OFFSET_X,transform.localPosition.y - Const.MAP.OFFSET_Y + 32);
		StartCoroutine (findPath());
	}

	public delegate void RoleDelegate();

	/// <summary>
	/// Only records the job. The worker turns toward it at the next waypoint of its current walk in
	/// doMove, replanning with findYield from there.
	/// </summary>
	public void gotoPos(Vector2 target,RoleDelegate callback)
	{
		_gotoLabour = true;
		_cancelWork = false;
		_callback = callback;
		_target = target;
	}

	private void doMove(Vector3[] path,float duration,Const.PathDelegate callback){
		// Faces the first waypoint before the tween starts.
		setRotation (path [0]);
		// At each waypoint a cancel or job request stops the tween and replans from the previous
		// waypoint (index-1), so not at the start (index 0); a cancel also drops the job it ends, and a
		// later job drops the cancel.
		transform.DOLocalPath (path, duration).OnWaypointChange ((int index) => {
			if(_cancelWork && index > 0){
				_cancelWork = false;
				_gotoLabour = false;
				transform.DOKill(false);
				position = Util.getMouse (path[index-1].x - Const.MAP.OFFSET_X,path[index-1].y - Const.MAP.OFFSET_Y + 32);
				StartCoroutine (findPath());
				return;
			}
			if(_gotoLabour && index > 0){
				_gotoLabour = false;
				transform.DOKill(false);
				position = Util.getMouse (path[index-1].x - Const.MAP.OFFSET_X,path[index-1].y - Const.MAP.OFFSET_Y + 32);
				StartCoroutine (findYield(_target));
				return;
			}
			// index reaches path.Length at the last waypoint. The end cell is stored in position
			// before callback runs, so the next search starts from there.
			if(index < path.Length){
				setRotation(path [index]);
			}else{
				position = Util.getMouse (path[index-1].x - Const.MAP.OFFSET_X,path[index-1].y - Const.MAP.OFFSET_Y + 32);
				callback();
			}
		}).SetEase(Ease.Linear);//匀速缓动效果
	}

	private void setRotation(Vector3 next){
		if (isNew) {
			return;
		}
		// angle runs 0 to 360 by the direction to next: up (greater y) gives 0, left 90, down 180,
		// right 270. The ranges 0 to 90 and 270 to 360 use longmao_bei_SkeletonData, the rest use
		// longmao_SkeletonData, and 180 to 360 turn the figure 180 on y.
		float angle = 180-Mathf.Atan2(transform.localPosition.x-next.x,transform.localPosition.y-next.y)*180/Mathf.PI;
		
		if (0 <= angle && angle < 90){
			// The asset is swapped and reset only when it differs, so steps in one direction do
			// not reset the skeleton each time.
			if(skeleton.skeletonDataAsset.name != "longmao_bei_SkeletonData"){
				skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,0,0);
		}else if(90 <= angle && angle < 180 ){
			if(skeleton.skeletonDataAsset.name != "longmao_SkeletonData"){
				skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,0,0);
		}else if(180 <= angle && angle < 270 ){
			if(skeleton.skeletonDataAsset.name != "longmao_SkeletonData"){
				skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,180,0);
		}else if(270 <= angle && angle < 360 ){
			if(skeleton.skeletonDataAsset.name != "longmao_bei_SkeletonData"){
				skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
				skeleton.Reset();
			}
			transform.localEulerAngles = new Vector3(0,180,0);
		}
	}

	public void newRole(){
		changeAvatar ();
		skeleton.AnimationName = "1xingongren";
		skeleton.Reset ();
		isNew = true;
		// Shrinks from 250 to 100 over the same 3 seconds as the walk to the fixed entry point.
		TweenScale scale = gameObject.AddComponent<TweenScale> ();
		scale.from = new Vector3 (250, 250, 250);
		scale.to = new Vector3 (100, 100, 100);
		scale.duration = 3;
		scale.ResetToBeginning ();
		doMove (new Vector3[]{new Vector3(-725,-18,-73)},3, delegate {
			// At the end of the walk the worker plays huanhu, drops the scale tween, fixes its
			// scale at 100 and waits for CompleteAnimation.
			skeleton.AnimationName = "huanhu";
			skeleton.Reset ();
			gameObject.GetComponent<TweenScale>().enabled = false;
			transform.localScale = new Vector3(100,100,100);
			skeleton.state.Complete += CompleteAnimation;
		});
	}

	void CompleteAnimation (AnimationState state, int trackIndex, int loopCount) {
		// Once the reported loopCount reaches 2, the handler unsubscribes, so workerCount rises
		// once per new worker, and the worker starts wandering.
		if (loopCount >= 2) {
			skeleton.AnimationName = "yidong";
			skeleton.Reset ();
			skeleton.state.Complete -= CompleteAnimation;	
			UserData.instance.workerCount ++;
			doWork = false;
			UIStatus.instance.update();
			isNew = false;
			StartCoroutine (findPath());
		}
	}

	private void wanderAgain(){
		StartCoroutine (findPath());
	}

	public void changeAvatar(){
		// The skin comes from the player's roleStyle, and Reset applies it.
		skeleton.initialSkinName = Tools.RoleStyleById (UserData.instance.roleStyle);
		skeleton.Reset();
	}
}
