/*
 * Scrolls a looping row of items under Content by drag or by a tap on an item, moving items
 * between the two ends and then easing the row back onto its slot grid. Drag events shift every
 * child by the pointer delta. On release, IsNeedFix lets Update nudge the children until their
 * offset is under 0.1. OnClickPositionCheck starts a one-slot SmoothDamp move that Update runs
 * while dragging and item buttons are locked.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DG.Tweening;
namespace JALTARIO
{
	public class LoopView : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler {
		public string DragSound;
		public Transform Content;
		public float ItemWidth;
		public float ItemSpace;
		public float FixMoveSpeed=10;
		public bool CanDrag=true;

		[HideInInspector]
		public Transform CurrentItem;
		public GameObject Tips;
		Vector2 DragStart;
		float fixDis=0;
		bool IsNeedFix=false;

		bool IsClickMove=false;
		int MoveDirect=1;
		float smoothTime=0.3f;
		float smoothVelocity=0;
		float currentValue=0;
		float lastValue=0;

		public void OnEndDrag (PointerEventData eventData)
		{
			if (!CanDrag) {
				return;
			}	
			Transform tFirst=Content.GetChild(0);
			// Offset of the first item from the slot grid. Example with ItemWidth 200 and
			// ItemSpace 0: x=-450 gives 450%200=50; x=-580 gives 180, which becomes -(200-180)=-20.
			fixDis=Mathf.Abs(tFirst.localPosition.x)%ItemWidth-ItemSpace;
			if(fixDis>ItemWidth/2){
				fixDis=-(ItemWidth-fixDis);
			}
			if(Mathf.Abs(fixDis)>0.1){
				IsNeedFix=true;
			}
			// Only the sign is kept, so the first Update frame moves at FixMoveSpeed units per
			// second in that direction. From then on CheckPos stores the raw signed offset, and
			// the step shrinks as the offset does.
			fixDis=fixDis/Mathf.Abs(fixDis);
		}
		void CheckPos(){
			Transform tFirst=Content.GetChild(0);
			fixDis=Mathf.Abs(tFirst.localPosition.x)%ItemWidth-ItemSpace;
			if(fixDis>ItemWidth/2){
				fixDis=-(ItemWidth-fixDis);
			}
			if(Mathf.Abs(fixDis)>0.1){
				IsNeedFix=true;
			}else{
				IsNeedFix=false;
			}
		}
		public void OnDrag (PointerEventData eventData)
		{
			if (!CanDrag) {
				return;
			}
			// DragStart is reset at the end of every call, so delx is the movement since the
			// previous drag event, not since the drag began.
			float delx=(eventData.position.x-DragStart.x);
			RefreshItemPos(delx);
			//左滑
			if(delx<0){
				CheckFirstItem();
			}else{//右滑
				CheckLastItem();
			}

			DragStart=eventData.position;
			AudioManager.Instance.PlayMusic(DragSound,1,false,false,true);
		}

		void CheckFirstItem(){
			Transform tFirst=Content.GetChild(0);
			// At most one item moves per call. With ItemWidth 200, the first item wraps once it
			// passes x=-300. It is placed one width plus one space right of the last item and made
			// the last sibling, so child 0 stays the leftmost.
			if(tFirst.localPosition.x<-(ItemWidth*2-ItemWidth/2)){
				Vector3 pos=tFirst.localPosition;
				pos.x=Content.GetChild(Content.childCount-1).localPosition.x+ItemSpace+ItemWidth;
				tFirst.localPosition=pos;
				tFirst.SetAsLastSibling();
			}
		}

		void CheckLastItem(){
			Transform tLast=Content.GetChild(Content.childCount-1);
			// This mirrors CheckFirstItem: with ItemWidth 200 the last item wraps to the front
			// once it passes x=900.
			if(tLast.localPosition.x>ItemWidth*4+ItemWidth/2){
				Vector3 pos=tLast.localPosition;
				pos.x=Content.GetChild(0).localPosition.x-ItemSpace-ItemWidth;
				tLast.localPosition=pos;
				tLast.SetAsFirstSibling();
			}
		}
		void RefreshItemPos(float delx){
			for(int i=0;i<Content.childCount;i++){
				Transform child = Content.GetChild(i);
				Vector3 pos=child.localPosition;
				pos.x=pos.x+delx;
				child.localPosition=pos;
			}
		}
		public void OnBeginDrag (PointerEventData eventData)
		{
			// Tips are hidden on any drag start, even while dragging is locked.
			Tips.SetActive(false);
			if (!CanDrag) {
				return;
			}
			DragStart=eventData.position;
		}
		public void EnableItem(bool enable){
			for(int i=0;i<Content.childCount;i++){
				Transform child = Content.GetChild(i);
				child.GetComponentInChildren<ToolIconButton>().enabled=enable;
			}
		}

		public bool OnClickPositionCheck(Transform trans){
			// An item within 5 units of the slot counts as already in place. Otherwise an item
			// left of the slot sets MoveDirect to 1, so the row shifts right, and dragging and
			// item buttons stay off until Update ends the move.
			if(Mathf.Abs(trans.localPosition.x-(ItemWidth+ItemSpace))<5){
				return true;
			}
			EnableItem(false);
			CanDrag=false;
			if(trans.localPosition.x<ItemWidth+ItemSpace){
				MoveDirect=1;
			}else{
				MoveDirect=-1;
			}
			IsClickMove=true;

			return false;
		}
		void Start(){
			EnableItem(false);
			StartCoroutine(PlayItemMoveDelay());
			CurrentItem=Content.GetChild(1);
		}

		IEnumerator PlayItemMoveDelay(){
			yield return new WaitForSeconds(1);
			Vector3 pos=Content.localPosition;
			Content.localPosition=pos;
			Content.DOLocalMoveX(-550,1.5f).SetEase(Ease.OutBack);
			yield return new WaitForSeconds(1);
			Content.DOKill();
			Content.DOLocalMoveX(0,1.5f).SetEase(Ease.OutBack).OnComplete(()=>{
				Tips.gameObject.SetActive(true);
				EnableItem(true);
			});
		}
		void Update(){
			if(IsNeedFix){
				float del=Time.deltaTime*FixMoveSpeed*fixDis;
				for(int i=0;i<Content.childCount;i++){
					Transform child = Content.GetChild(i);
					Vector3 pos=child.localPosition;
					pos.x=pos.x+del;
					child.localPosition=pos;
				}
				CheckPos();
			}
			if(IsClickMove){
				// currentValue eases from 0 toward one slot width over about smoothTime seconds.
				// Each frame applies only the gain since lastValue, so the total shift is one
				// ItemWidth+ItemSpace.
				currentValue=Mathf.SmoothDamp(currentValue,ItemWidth+ItemSpace,ref smoothVelocity, smoothTime);
				float del=(currentValue-lastValue)*MoveDirect;
				if(Mathf.Abs(currentValue-ItemSpace-ItemWidth)<1){
					IsClickMove=false;
					this.currentValue=0;
					this.lastValue=0;
					EnableItem(true);
					CanDrag=true;
					CheckPos();
				}
				for(int i=0;i<Content.childCount;i++){
					Transform child = Content.GetChild(i);
					Vector3 pos=child.localPosition;
					pos.x=pos.x+del;
					child.localPosition=pos;
				}
				lastValue=currentValue;
				if(MoveDirect>0){
					CheckLastItem();
				}else{
					CheckFirstItem();
				}
			}
		}
	}
}
