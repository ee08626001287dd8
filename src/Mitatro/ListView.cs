/*
 * Shows a long data array in a ScrollRect while keeping only enough item views to fill the
 * viewport, plus a spare pool, and reusing them as the content scrolls. Each view sits in one of
 * two lists. renderersCache holds idle views parked off the content, and renderersStack holds
 * views placed on a row with an index and a data item. Assigning DataProvider after Start parks
 * all views, resizes the container to fit every row and creates any missing views; Update then
 * places the idle ones. Each scroll event records the direction, parks views that left on the
 * trailing side, and calls Update to fill the rows ahead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Mitatro
{
	public class ListView : MonoBehaviour
	{

		/// <summary>
		/// Space before the first row. It is added to every row position and to the content size,
		/// and subtracted when the scroll offset is turned into a first index.
		/// </summary>
		public int	paddingStart;
		/// <summary>
		/// Space after the last row; it only enlarges the content size.
		/// </summary>
		public int 		paddingEnd;
		public bool resizeRenderers;
		/// <summary>
		/// Used by the vertical layout only: rows go at positive y instead of negative y, and the
		/// scroll gate and recycling checks follow that sign.
		/// </summary>
		public bool 				invertScrolling;

		/// <summary>
		/// Spare views created beyond the number that fits the viewport; the total is still capped
		/// at the data length.
		/// </summary>
		public int renderersPool = 5;
		public ScrollRect scroll;
		public RectTransform container;
		public ELayoutDirection direction = ELayoutDirection.Horizontal;
		public event Ready OnReady;
		public event RendererCreated OnRendererCreated;

		private System.Object[] dataProvider;
		/// <summary>
		/// Resources path of the view prefab, whose root must carry a component implementing
		/// IListViewRenderer.
		/// </summary>
		private string itemRenderer;
		/// <summary>
		/// Row size along the layout axis. It is used as a divisor when the scroll offset is turned
		/// into an index.
		/// </summary>
		public int itemRendererWidth;
		public int itemRendererHeight;

		/// <summary>
		/// Set in Start; until then the DataProvider setter only stores the array.
		/// </summary>
		private bool isRunning = false;
		/// <summary>
		/// Parking spot for idle views, away from where rows are placed; UpdateContentSize sets it.
		/// </summary>
		private Vector3 inactiveRendererPosition;
		private List<IListViewRenderer> renderersStack;
		/// <summary>
		/// Idle views waiting for a row. CreateRenderers adds new ones here, and Update and the
		/// recycle methods move views between this list and renderersStack.
		/// </summary>
		private List<IListViewRenderer> renderersCache;
		/// <summary>
		/// Normalized position from the previous onScroll call, compared with the new one to tell
		/// the scroll direction.
		/// </summary>
		private Vector2 scrollingOffset;
		/// <summary>
		/// Forward means toward higher indexes. It decides which neighbouring index Update starts
		/// from and which viewport edge recycling tests.
		/// </summary>
		private EScrollingDirection scrollingDirection;

		/// <summary>
		/// Returns a new array with the placed views first, then the idle ones.
		/// </summary>
		public IListViewRenderer[] ListRenderers { get {
				List<IListViewRenderer> list = new List<IListViewRenderer>();
				foreach (IListViewRenderer renderer in this.renderersStack) 
				{
					list.Add(renderer);
				}
				foreach (IListViewRenderer renderer in this.renderersCache) 
				{
					list.Add(renderer);
				}
				return list.ToArray();
			} }
		public ScrollRect Scroll { get { return scroll; } set { scroll = value; } }
		public RectTransform Container { get { return container; } set { container = value; } }
		public System.Object[] DataProvider { 	
			get 
			{ 
				return dataProvider; 
			}
			set
			{ 
				dataProvider = value;
				// A null array is stored, but the views and the content size are left as they are.
				if (dataProvider == null) return;


				// The order matters. All views are parked first, UpdateContentSize then sets the
				// parking spot that new views use, and CreateRenderers only tops up to the new
				// maximum. Update places the idle views afterwards.
				if (this.isRunning) 
				{
					this.RemoveAllRenderers();
					this.UpdateContentSize();
					this.CreateRenderers();
				}

			}
		}
		public string ItemRenderer { get { return itemRenderer; } set { itemRenderer = value; } }
		public int ItemRendererWidth { get { return itemRendererWidth; } set { itemRendererWidth = value; } }
		public int ItemRendererHeight { get { return itemRendererHeight; } set { itemRendererHeight = value; } }
		public ELayoutDirection Direction { get { return direction; } set { direction = value; } }

		/* AWAKE */
		private void Awake()
		{
			renderersCache = new List<IListViewRenderer> ();
			renderersStack = new List<IListViewRenderer> ();
			scrollingDirection = EScrollingDirection.Forward;
		}

		/* START */
		// Use this for initialization
		void Start () {
			// Set before the reassignment below so that the setter builds the views for data
			// assigned before Start.
			this.isRunning = true;

			if (this.dataProvider != null)
				this.DataProvider = dataProvider;
			this.scroll.onValueChanged.AddListener(onScroll);

		}

		/* CREATE RENDERERS */
		private void CreateRenderers()
		{
			// Both lists are counted, so a repeated call only creates the views still missing.
			int maxQuantity = GetMaxRenderersQuantity();
			while (( this.renderersCache.Count + this.renderersStack.Count ) < maxQuantity)
			{
				GameObject renderer = Instantiate((GameObject)Resources.Load(this.itemRenderer));
				RectTransform rendererTransform = renderer.transform as RectTransform;
				rendererTransform.SetParent(this.container, false);
				IListViewRenderer rendererInstance = renderer.GetComponent<IListViewRenderer>();
				rendererInstance.IsActive = false;
				// New views start idle; Update gives them an index later.
				this.renderersCache.Add(rendererInstance);
				if (this.resizeRenderers)
				{
					// A failed resize is logged, and the view is kept anyway.
					try
					{
						((RectTransform)rendererInstance.gameObject.transform).sizeDelta = new Vector2(this.ItemRendererWidth, this.ItemRendererHeight);
					}catch(Exception e)
					{
						Debug.LogError(e);
					}
				}
				if (this.OnRendererCreated != null)
				{
					// Raised after the view is cached and resized but before it is parked, so any
					// position a handler sets is overwritten.
					this.OnRendererCreated(rendererInstance);
				}
				renderer.transform.localPosition = this.inactiveRendererPosition;
			}
			// Raised at the end of every call, even when no view was created.
			if (this.OnReady != null)
			{
				this.OnReady();
			}
		}

		/* GET MAX QUANTITY OF RENDERERS */
		private int GetMaxRenderersQuantity()
		{
			if (this.dataProvider == null) return 0;
			switch (this.Direction)
			{
				case ELayoutDirection.Horizontal:
					// Example: a 400-wide viewport with 100-wide items fits 4; a pool of 5 makes
					// 9, which is cut to 6 if the data holds 6 items.
					int rendererQuantity = Mathf.Min(Mathf.RoundToInt(((RectTransform)this.scroll.transform).rect.width / this.itemRendererWidth),this.dataProvider.Length);
					return Mathf.Min(rendererQuantity+this.renderersPool,this.dataProvider.Length);
				case ELayoutDirection.Vertical:
					rendererQuantity = Mathf.Min(Mathf.RoundToInt(((RectTransform)this.scroll.transform).rect.height / this.itemRendererHeight),this.dataProvider.Length);
					return Mathf.Min(rendererQuantity+this.renderersPool,this.dataProvider.Length);
				default:
					return 0;
			}
		}

		/* UPDATE CONTENT SIZE */
		private void UpdateContentSize()
		{
			switch (this.Direction)
			{
				case ELayoutDirection.Horizontal:
					// Example: 20 items 100 wide with padding 10 and 10 give a content 2020 wide;
					// the cross axis keeps its current size.
					this.container.sizeDelta = new Vector2(this.itemRendererWidth * this.dataProvider.Length + (this.paddingStart+this.paddingEnd), this.container.rect.height);
					// Parked views go at twice the container width.
					this.inactiveRendererPosition = new Vector3(this.container.rect.width*2, 0, 0);
					break;
				case ELayoutDirection.Vertical:
					this.container.sizeDelta = new Vector2(this.container.rect.width, this.itemRendererHeight * this.dataProvider.Length + (this.paddingStart+this.paddingEnd));
					this.inactiveRendererPosition = new Vector3(0, this.container.rect.height*2, 0);
					break;
			}
		}

		/* UPDATE */
		void Update()
		{
			// Places every idle view on consecutive rows, starting at the next index needed. Views
			// left over when the index runs out of range stay idle. Without data nothing is placed.
			if (this.renderersCache.Count == 0 || this.dataProvider == null) return;
			// With no view placed, rows are filled forward from the first visible one.
			if (this.renderersStack.Count == 0) this.scrollingDirection = EScrollingDirection.Forward;
			// A result of -1 means no row remains in the current direction, and the loop then
			// places nothing.
			int index = GetRendererDrawingIndex();
			// The loop walks a copy because each placed view is removed from the list.
			IListViewRenderer[] renderersCache = this.renderersCache.ToArray();

			foreach (IListViewRenderer renderer in renderersCache)
			{
				// Stops at the first index outside the data; this also catches the -1 sentinel.
				if (index >= this.dataProvider.Length || index < 0) break;
				renderer.Index = index;
				renderer.ListItemData = this.dataProvider[index];
				if (this.Direction == ELayoutDirection.Vertical)
				{
					// Example: with paddingStart 10 and height 50, index 3 goes at y 160 when
					// inverted and at y -160 otherwise.
					if (invertScrolling)
						renderer.gameObject.transform.localPosition = new Vector3(0,this.paddingStart + (index * this.ItemRendererHeight),0);
					else
						renderer.gameObject.transform.localPosition = new Vector3(0,-(this.paddingStart + (index * this.ItemRendererHeight)),0);
				}else
				{
					// Example: index 3 with padding 10 and width 100 sits at x 310.
					renderer.gameObject.transform.localPosition = new Vector3(this.paddingStart + (index * this.ItemRendererWidth),0,0);
				}
				renderersStack.Add(renderer);
				this.renderersCache.Remove(renderer);
				// Backward scrolling fills rows toward lower indexes, one view per step.
				if (this.scrollingDirection == EScrollingDirection.Forward)
					index ++;
				else
					index --;
			}
		}


		/* GET RENDERER DRAWING INDEX */
		private int GetRendererDrawingIndex()
		{
			int index = 0;
			// Once any view is placed, the next row follows the placed ones; with none placed, the
			// row comes from the scroll offset.
			if (this.renderersStack.Count > 0)
			{
				index = GetRendererDrawingIndexFromStack();
			}
			else
			{
				index = GetRendererDrawingIndexByContentPosition();
			}
			return index;
		}

		/* GET RENDERER DRAWING INDEX FROM STACK */
		private int GetRendererDrawingIndexFromStack()
		{
			// Starts from the opposite end so the loop finds the largest index going forward and
			// the smallest going backward.
			int index = (this.scrollingDirection == EScrollingDirection.Forward) ? 0 : this.dataProvider.Length;
			if (this.scrollingDirection == EScrollingDirection.Forward)
			{
				foreach(IListViewRenderer renderer in this.renderersStack)
				{
					if (renderer.Index > index) index = renderer.Index;
				}
				// Example: placed indexes 3 to 7 give 8 going forward and 2 going backward.
				index ++;
				if (index >= this.dataProvider.Length) return -1;
			}else
			{
				foreach(IListViewRenderer renderer in this.renderersStack)
				{
					if (renderer.Index < index) index = renderer.Index;
				}
				index --;
				if (index < 0) return -1;
			}
			return index;
		}

		/* GET RENDERER DRAWING INDEX FROM CONTENT POSITION */
		private int GetRendererDrawingIndexByContentPosition()
		{
			int index = 0;
			// Absolute values, so the sign of the container offset is ignored.
			float x = Mathf.Abs(this.Container.localPosition.x);
			float y = Mathf.Abs(this.Container.localPosition.y);
			switch (this.Direction)
			{
				case ELayoutDirection.Horizontal:
					// Example: an offset of 260, padding 10 and width 100 give floor(2.5) = 2.
					index = Mathf.FloorToInt((x-this.paddingStart)/ this.ItemRendererWidth);
					break;
				case ELayoutDirection.Vertical:
					index = Mathf.FloorToInt((y-this.paddingStart)/ this.ItemRendererHeight);
					break;
			}
			// Clamped to the data range. With an empty array the upper clamp yields -1, which
			// Update treats as nothing to place.
			if (index < 0)
			{
				index = 0;
			}else if (index >= this.dataProvider.Length)
			{
				index = this.dataProvider.Length-1;
			}
			return index;
		}

		/* REMOVE ALL RENDERERS */
		private void RemoveAllRenderers()
		{
			// A new list replaces the stack. The views keep their old Index and data until Update
			// assigns them again.
			IListViewRenderer[] stack = this.renderersStack.ToArray();
			this.renderersStack = new List<IListViewRenderer> ();
			foreach (IListViewRenderer renderer in stack)
			{
				renderer.gameObject.transform.localPosition = this.inactiveRendererPosition;
				this.renderersCache.Add(renderer);
			}
		}

		/* REMOVE UNUSED RENDERERS */
		private void RemoveUnusedRenderers()
		{
			// Candidates are collected into a separate list, so removing them from the stack does
			// not disturb the scan.
			List<IListViewRenderer> renderersCandidates = DetectUnusedRenderers();
			foreach (IListViewRenderer renderersCandidate in renderersCandidates)
			{
				this.renderersStack.Remove(renderersCandidate);
				this.renderersCache.Add(renderersCandidate);
				renderersCandidate.gameObject.transform.localPosition = this.inactiveRendererPosition;
			}
		}

		/* DETECT UNUSED RENDERERS */
		private List<IListViewRenderer> DetectUnusedRenderers()
		{
			List<IListViewRenderer> list = new List<IListViewRenderer> ();
			// Only the trailing edge is tested. Going forward, views lying wholly before the
			// viewport start are picked; going backward, views starting past its far end. Views
			// off screen on the other side stay placed.
			if (this.Direction == ELayoutDirection.Vertical)
			{
				if (invertScrolling)
				{
					if (this.scrollingDirection == EScrollingDirection.Forward)
					{
						for (int i = 0; i < this.renderersStack.Count; i++)
						{
							IListViewRenderer renderer = this.renderersStack[i];
							float y = renderer.gameObject.transform.localPosition.y;
							if ((y + ((RectTransform)renderer.gameObject.transform).rect.height) < Math.Abs(this.container.localPosition.y))
							{
								list.Add(renderer);
							}
						}
					}else
					{
						for (int i = 0; i < this.renderersStack.Count; i++)
						{
							IListViewRenderer renderer = this.renderersStack[i];
							float y = renderer.gameObject.transform.localPosition.y;
							if (y > (Math.Abs(this.container.localPosition.y) + ((RectTransform)this.scroll.transform).rect.height))
							{
								list.Add(renderer);
							}
						}
					}
				}else
				{
					if (this.scrollingDirection == EScrollingDirection.Forward)
					{
						for (int i = 0; i < this.renderersStack.Count; i++)
						{
							IListViewRenderer renderer = this.renderersStack[i];
							if ((Math.Abs(renderer.gameObject.transform.localPosition.y) + ((RectTransform)renderer.gameObject.transform).rect.height) < Math.Abs(this.container.localPosition.y))
							{
								list.Add(renderer);
							}
						}
					}else
					{
						for (int i = 0; i < this.renderersStack.Count; i++)
						{
							IListViewRenderer renderer = this.renderersStack[i];
							float y = Math.Abs(renderer.gameObject.transform.localPosition.y);
							if (y > Math.Abs(this.container.localPosition.y) + ((RectTransform)this.scroll.transform).rect.height)
							{
								list.Add(renderer);
							}
						}
					}
				}
			}else
			{
				if (this.scrollingDirection == EScrollingDirection.Forward)
				{
					for (int i = 0; i < this.renderersStack.Count; i++)
					{
						IListViewRenderer renderer = this.renderersStack[i];
						float x = Math.Abs(this.container.localPosition.x);
						// Example: a container at x -350 puts the viewport start at 350, and a
						// view at 210 that is 100 wide ends at 310, so it is recycled.
						if (x > (renderer.gameObject.transform.localPosition.x+ ((RectTransform)renderer.gameObject.transform).rect.width))
						{
							list.Add(renderer);
						}
					}
				}else
				{
					for (int i = 0; i < this.renderersStack.Count; i++)
					{
						IListViewRenderer renderer = this.renderersStack[i];
						float x = renderer.gameObject.transform.localPosition.x;
						if (x > Math.Abs(this.container.localPosition.x) + ((RectTransform)this.scroll.transform).rect.width)
						{
							list.Add(renderer);
						}
					}
				}
			}
			return list;
		}

		/* ON SCROLL */
		private void onScroll(Vector2 v)
		{
			switch (this.Direction)
			{
				case ELayoutDirection.Horizontal:
					if (this.container.localPosition.x < 0)
					{
						// Recycles only while the content is shifted left and the offset stays
						// under the viewport width plus the content width.
						if (Math.Abs(this.container.localPosition.x) < ((RectTransform)this.scroll.transform).rect.width + (int)this.container.rect.width)
						{
							// The horizontal normalized position grows toward the right end, so a
							// larger value means forward.
							if (v.x > this.scrollingOffset.x)
							{
								this.scrollingDirection = EScrollingDirection.Forward;
							}else
							{
								this.scrollingDirection = EScrollingDirection.Backward;
							}
							this.RemoveUnusedRenderers();
							// Called directly so that freed views fill the new rows inside this
							// same callback.
							this.Update();
						}
					}
				break;
				case ELayoutDirection.Vertical:
					if (invertScrolling)
					{
						if (this.container.localPosition.y < 0)
						{
							// The inverted layout recycles only while the offset is negative and
							// the viewport's far edge stays inside the content.
							if (Math.Abs(this.container.localPosition.y) + ((RectTransform)this.scroll.transform).rect.height < (int)this.container.rect.height)
							{
								if (v.y > this.scrollingOffset.y)
								{
									this.scrollingDirection = EScrollingDirection.Forward;
								}else
								{
									this.scrollingDirection = EScrollingDirection.Backward;
								}
								this.RemoveUnusedRenderers();
								this.Update();
							}
						}
					}else
					{
						// The vertical normalized position falls as the content scrolls toward
						// later rows, so a smaller value means forward.
						if (v.y < this.scrollingOffset.y)
						{
							this.scrollingDirection = EScrollingDirection.Forward;
						}else
						{
							this.scrollingDirection = EScrollingDirection.Backward;
						}
						this.RemoveUnusedRenderers();
						this.Update();
					}
				break;
			}

			// Stored on every call, even when a gate above skipped recycling, so the next
			// comparison uses the latest position.
			this.scrollingOffset = v;
		}

		/* ENUMS */
		public enum ELayoutDirection
		{
			/// <summary>
			/// The values start at 1, so a zero value matches neither layout and gets no views.
			/// </summary>
			Vertical = 1,
			Horizontal = 2
		}
		private enum EScrollingDirection
		{
			Forward = 1,
			Backward = 2
		}

		/* DELEGATES */
		public delegate void Ready();
		public delegate void RendererCreated(IListViewRenderer renderer);


	}



}
