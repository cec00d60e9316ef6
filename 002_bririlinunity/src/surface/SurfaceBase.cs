/*
 * Turns raw pointer input into per-component touch events for a drawable surface and delivers them
 * once per frame. Incoming MotionEvents are snapshotted into MotionEventRecords: start_ keeps the
 * first and last_ the latest since the previous DoEnd, and while a frame is being processed new
 * records are queued in delay_ and replayed when DoEnd finishes. Between BeginTouchRegist and
 * EndTouchRegist, AddTouchComponent records hit rectangles. DoBegin then purges stale touch
 * points, sorts components by priority and empties taskBuffer_, which DoEvent and ProcessTouchDown
 * fill, so DoBegin must come first. DoEnd derives releases and held checks, stamps positions and
 * speeds, and dispatches; events and touch points come from reusable pools and are only valid
 * until a later frame reuses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using java.lang;
using java.util;

using Canvas = bririlin.unity.ui.Canvas;
using Graphics = bririlin.unity.ui.Graphics;
using Input = bririlin.unity.ui.Input;
using Rectangle = bririlin.unity.ui.Rectangle;
using Thread = java.lang.JThread;

using bririlin.unity.component;
using bririlin.unity.form;
using bririlin.unity.native;
using bririlin.unity.type;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.surface;
using UnityEngine;

namespace bririlin.unity.surface
{
	/// <summary>
	/// サーフェスを表す抽象クラスです。
	/// </summary>
	/// <remarks>
	/// FormBaseから呼ばれる関数がいくつかありますが、FormBaseのサーフェイス処理につきましては
	/// FormBase.cs内のコード、またはドキュメントの「FormとSurfaceに関して」をご覧ください。
	/// </remarks>
	public abstract class SurfaceBase
	{
		/// <summary>
		/// Snapshot of one pointer event. An action of -1 marks the record as empty, which is how
		/// start_, last_ and last2_ signal that no input arrived. Per-pointer data is flattened:
		/// pointerPos holds x,y pairs and pointerDelta holds deltaX, deltaY, deltaTime triples, so
		/// pointer 2's y is pointerPos[5] and its deltaTime is pointerDelta[8].
		/// </summary>
		public class MotionEventRecord
		{
			/// <summary>
			/// Shared by every record for reading the per-pointer values of the event being copied;
			/// it is created on first use.
			/// </summary>
			static MultiTouch multiTouch_;

			public MotionEventRecord()
			{
				Clear();
			}
			
			public bool IsEmpty()
			{
				return action == -1;
			}
			
			public void Clear()
			{
				action = -1;
			}
			
			public void Copy(SurfaceBase surface, MotionEvent evt)
			{
				action    = evt.GetAction();
				x         = evt.GetX();
				// Only the primary y gets the touch offset, and not for mouse input; the
				// per-pointer positions below are stored without it.
				y         = evt.GetY() + (evt.IsMousePointer() ? 0 : surface.GetTouchOffset());
				deltaX    = evt.GetDeltaX();
				deltaY    = evt.GetDeltaY();
				deltaTime = evt.GetDeltaTime();
				if (multiTouch_ == null) {
					multiTouch_ = new MultiTouch();
				}
				multiTouch_.Set(evt);
				pointerCount = multiTouch_.GetPointerCount();
				// The arrays are reallocated only when the pointer count changes, so repeated
				// copies with the same count reuse them; all three are sized together from
				// pointerCount.
				if (pointerIds == null || pointerIds.Length != pointerCount) {
					pointerIds     = new int[pointerCount];
					pointerPos     = new float[pointerCount * 2];
					pointerDelta   = new float[pointerCount * 3];
				}
				for (int i = 0; i < pointerCount; ++i) {
					pointerIds[i] = multiTouch_.GetPointerId(i);
					pointerPos[i * 2    ] = multiTouch_.GetX(i);
					pointerPos[i * 2 + 1] = multiTouch_.GetY(i);
					pointerDelta[i * 3    ] = multiTouch_.GetDeltaX(i);
					pointerDelta[i * 3 + 1] = multiTouch_.GetDeltaY(i);
					pointerDelta[i * 3 + 2] = multiTouch_.GetDeltaTime(i);
				}
				isMousePointer = evt.IsMousePointer();
			}
			
			/// <summary>
			/// Copies another record field by field; each array is copied into one of the source's
			/// length, reusing this record's array when the lengths already match.
			/// </summary>
			public void Copy(SurfaceBase surface, MotionEventRecord evt)
			{
				action    = evt.action;
				x         = evt.x;
				y         = evt.y;
				deltaX    = evt.deltaX;
				deltaY    = evt.deltaY;
				deltaTime = evt.deltaTime;
				isMousePointer = evt.isMousePointer;
				pointerCount = evt.pointerCount;
				if (evt.pointerIds != null) {
					if (pointerIds == null || pointerIds.Length != evt.pointerIds.Length) {
						pointerIds = new int[evt.pointerIds.Length];
					}
					JSystem.Arraycopy(evt.pointerIds, 0, pointerIds, 0, pointerIds.Length);
				}
				if (evt.pointerPos != null) {
					if (pointerPos == null || pointerPos.Length != evt.pointerPos.Length) {
						pointerPos = new float[evt.pointerPos.Length];
					}
					JSystem.Arraycopy(evt.pointerPos, 0, pointerPos, 0, pointerPos.Length);
				}
				if (evt.pointerDelta != null) {
					if (pointerDelta == null || pointerDelta.Length != evt.pointerDelta.Length) {
						pointerDelta = new float[evt.pointerDelta.Length];
					}
					JSystem.Arraycopy(evt.pointerDelta, 0, pointerDelta, 0, pointerDelta.Length);
				}
			}
			
			public int GetAction()
			{
				return action;
			}
			
			public float GetX()
			{
				return x;
			}
			
			public float GetY()
			{
				return y;
			}

			public float GetDeltaX()
			{
				return deltaX;
			}
			
			public float GetDeltaY()
			{
				return deltaY;
			}
			
			public float GetDeltaTime()
			{
				return deltaTime;
			}
			
			public bool IsMousePointer()
			{
				return isMousePointer;
			}
			
			public int GetPointerCount()
			{
				return pointerCount;
			}
			
			public int GetPointerId(int pointerIndex)
			{
				return pointerIds[pointerIndex];
			}
			
			/// <summary>
			/// Pointer accessors index the flattened arrays: index i reads pointerPos[2i] and
			/// [2i+1], and pointerDelta[3i] to [3i+2]; an index beyond the arrays throws.
			/// </summary>
			public float GetX(int index)
			{
				return pointerPos[index * 2];
			}

			public float GetY(int index)
			{
				return pointerPos[index * 2 + 1];
			}
			
			public float GetDeltaX(int index)
			{
				return pointerDelta[index * 3];
			}
			
			public float GetDeltaY(int index)
			{
				return pointerDelta[index * 3 + 1];
			}
			
			public float GetDeltaTime(int index)
			{
				return pointerDelta[index * 3 + 2];
			}
			
			/// <summary>
			/// Thin reader over the MotionEvent last passed to Set. The position and delta getters
			/// turn any exception from the event into 0, so a pointer whose data cannot be read is
			/// recorded at 0 instead of aborting the copy; the count and id getters do not catch.
			/// </summary>
			class MultiTouch
			{
				MotionEvent event_;
				
				public void Set(MotionEvent evt)
				{
					this.event_ = evt;
				}

				public int GetPointerCount()
				{
					return event_.GetPointerCount();
				}
				
				public int GetPointerId(int index)
				{
					return event_.GetPointerId(index);
				}
				
				public float GetX(int index)
				{
					try {
						return event_.GetX(index);
					} catch (System.Exception) {
						return 0;
					}
				}
				
				public float GetY(int index)
				{
					try {
						return event_.GetY(index);
					} catch (System.Exception) {
						return 0;
					}
				}
				
				public float GetDeltaX(int index)
				{
					try {
						return event_.GetDeltaX(index);
					} catch (System.Exception) {
						return 0;
					}
				}
				
				public float GetDeltaY(int index)
				{
					try {
						return event_.GetDeltaY(index);
					} catch (System.Exception) {
						return 0;
					}
				}
				
				public float GetDeltaTime(int index)
				{
					try {
						return event_.GetDeltaTime(index);
					} catch (System.Exception) {
						return 0;
					}
				}
			}
			
			public int action;
			public float x;
			public float y;
			public float deltaX;
			public float deltaY;
			public float deltaTime;
			public int pointerCount;
			public int[] pointerIds;
			public float[] pointerPos;
			public float[] pointerDelta;
			public bool isMousePointer;
		}

		/// <summary>
		/// Scratch record that each incoming MotionEvent is copied into before being handed to the
		/// record overload of OnReceiveTouchEvent; being static, it is shared by all surfaces.
		/// </summary>
		static MotionEventRecord onReceiveTouchEvent_tmp = new MotionEventRecord();
		
		/// <summary>
		/// タッチポイントを表します。
		/// </summary>
		public class TouchPoint
		{
			/// <summary>
			/// key identifies the touched component, and id and value are recovered from it by
			/// BitUtil.Split in Init. x,y is where the point was recorded, and dragBaseX/Y is the
			/// origin for grid dragging, which DoEvent advances by whole grid steps.
			/// </summary>
			public long key;
			public int id;
			public int value;
			public float x;
			public float y;
			public float dragBaseX;
			public float dragBaseY;
			public TouchComponent component;

			/// <summary>
			/// Resets a pooled point for reuse; the drag base starts at the recorded position.
			/// </summary>
			public void Init(long key, float x , float y , TouchComponent component)
			{
				int[] idVal = BitUtil.Split(key);
				this.key = key;
				this.x = x;
				this.y = y;
				id = idVal[0];
				value = idVal[1];
				dragBaseX = x;
				dragBaseY = y;
				this.component = component;
			}
		}

		/// <summary>
		/// Pool of TouchComponent objects handed out by AddTouchComponent; isLock marks the ones
		/// still in use.
		/// </summary>
		Vector<TouchComponent> componentBuffer_;
		/// <summary>
		/// Components registered for the current frame, sorted by ascending priority in DoBegin;
		/// all hit tests and id lookups walk this list.
		/// </summary>
		Vector<TouchComponent> components_;
		/// <summary>
		/// Points whose press began on a component and is still tracked; a key here means a PRESS
		/// was sent for it.
		/// </summary>
		protected Vector<TouchPoint> startTouchList_;
		/// <summary>
		/// Points whose component received a positive event in the last processed frame; DoEnd
		/// rebuilds it each frame and releases anything that drops out.
		/// </summary>
		protected Vector<TouchPoint> lastTouchList_;
		/// <summary>
		/// Pool of TouchPoint objects; CreateTouchPoint reuses one only when neither list holds it.
		/// </summary>
		protected Vector<TouchPoint> touchListBuffer_;

		/// <summary>
		/// 割り込みタッチ無効化(Signal)の為に一時的に使用する
		/// </summary>
		int touchDownComponentId_;
		/// <summary>
		/// 空タッチを確実にするための遅延処理クリアフレームで使用するタッチIDを削除するフラグ
		/// </summary>
		bool delayEraseTouchDownComponentId_;
		
		/// <summary>
		/// Component reserved by TouchDown and consumed by ProcessTouchDown.
		/// </summary>
		TouchComponent touchDownComponent_;
		
		/// <summary>
		/// True while the last recorded action of the frame was DOWN or MOVE; read by IsTouch.
		/// </summary>
		bool touch_;
		/// <summary>
		/// Events of the frame being dispatched: CANCELs from DoBegin, then the moved task buffer
		/// and CHECK events, emptied one by one in DoEnd.
		/// </summary>
		Vector<TouchEvent> touchEvents_;
		/// <summary>
		/// Events that DoEvent and ProcessTouchDown queue during a frame; created and emptied in
		/// DoBegin.
		/// </summary>
		Vector<TouchEvent> taskBuffer_;
		/// <summary>
		/// Two event pools, index 0 for ordinary events and index 1 for pinch events, which carry
		/// point arrays. touchEventBufferNum_ counts how many of each are handed out and is reset
		/// in DoBegin, so events are overwritten from the next frame on.
		/// </summary>
		Vector<TouchEvent>[] touchEventBuffer_;
		int[] touchEventBufferNum_;
		
		/// <summary>
		/// start_ holds the first and last_ the latest event received since the previous DoEnd;
		/// last2_ keeps the last non-empty last_ so positions survive a frame without input.
		/// </summary>
		MotionEventRecord start_;
		MotionEventRecord last_;
		MotionEventRecord last2_;
		/// <summary>
		/// Events received while lock_ is set, between DoBegin and DoEnd; delayNum_ counts the
		/// valid entries and the array only grows.
		/// </summary>
		MotionEventRecord[] delay_;
		int delayNum_;
		bool lock_;
		
		/// <summary>
		/// Pinch tracking. Each pinchPointer_ row is x, y and pointer id (-1 when unused) for the
		/// first two pointers; pinchDistance_ sums span changes in screen pixels until a component
		/// consumes it; pinchStartPoint_ holds both positions from when the second pointer
		/// appeared, and pinchStart_ flags that a PINCH_START is due.
		/// </summary>
		bool multiTouchEnable_;
		int[][] pinchPointer_;
		int pinchDistance_;
		int[][] pinchStartPoint_;
		bool pinchStart_;
		
		/// <summary>
		/// Surface position and size in screen pixels. Screen to local conversion everywhere is
		/// (screen - x_) / (scaleRatio_ / 100); with x_ 10 and scaleRatio_ 200, screen x 110
		/// becomes local 50.
		/// </summary>
		int x_;
		int y_;
		int width_;
		int height_;
		/// <summary>
		/// Scale in percent, 100 meaning one local unit per pixel.
		/// </summary>
		protected float scaleRatio_;
		/// <summary>
		/// Graphics being drawn, set only during OnDraw.
		/// </summary>
		protected Graphics graphics_;
		
		/// <summary>
		/// サーフェイス上でのタッチ処理の高さオフセットです。
		/// </summary>
		private int touchOffset_ = -18;

		/// <summary>
		/// Local position of the latest event, updated in DoBegin when one arrived.
		/// </summary>
		public int lastTouchX;
		public int lastTouchY;

		/// <summary>
		/// Returning false from a hook consumes the event so OnTouchEvent is not called for it.
		/// </summary>
		public delegate bool OnTouchEventDelegate(TouchEvent e);
		class TouchEventHook {
			public FormBase form_;
			public OnTouchEventDelegate method_;
			public TouchEventHook(FormBase form, OnTouchEventDelegate method) {
				form_ = form;
				method_ = method;
			}
		}
		/// <summary>
		/// Per-form hooks; DoEnd uses the last-registered one whose form is the top form and drops
		/// those whose form is being killed.
		/// </summary>
		List<TouchEventHook> touchEventHooks_ = new List<TouchEventHook>();
		
		/// <summary>
		/// タッチイベントハンドラを追加する
		/// </summary>
		/// <param name="form">フォームオブジェクト</param>
		/// <param name="method">FormのOnTouchEvent相当のメソッドへのデリゲート</param>
		public void RegistTouchEventHook(FormBase form, OnTouchEventDelegate method) {
			touchEventHooks_.Add(new TouchEventHook(form, method));
		}
		
		/// <summary>
		/// タッチイベントハンドラから指定フォームを除外する
		/// </summary>
		/// <param name="form">フォームオブジェクト</param>
		public void UnregistTouchEventHook(FormBase form) {
			// Walks backwards so removing an entry does not skip the next one; every entry for the
			// form is removed.
			for (int i = touchEventHooks_.Count - 1; i >= 0; --i) {
				if (touchEventHooks_[i].form_ == form) {
					touchEventHooks_.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Parallel stacks of saved scales and the Graphics they belong to, pushed by BeginWindow
		/// and popped by EndWindow.
		/// </summary>
		protected List<float> windowsScaleBackup_ = new List<float>();
		protected List<Graphics> windowsScaleGraphics_ = new List<Graphics>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected SurfaceBase()
		{
			componentBuffer_ = new Vector<TouchComponent>();
			components_ = new Vector<TouchComponent>();
			start_ = new MotionEventRecord();
			last_ = new MotionEventRecord();
			last2_ = new MotionEventRecord();
			startTouchList_ = new Vector<TouchPoint>();
			lastTouchList_ = new Vector<TouchPoint>();
			touchListBuffer_ = new Vector<TouchPoint>();
			touchEvents_ = new Vector<TouchEvent>();
			
			// Read once at construction; later changes to the Unity setting are not picked up.
			multiTouchEnable_ = UnityEngine.Input.multiTouchEnabled;
			// Both pointers start with id -1, meaning no pointer tracked.
			pinchPointer_ = new int[][] {
				new int[] {0, 0, -1},
				new int[] {0, 0, -1}
			};
			pinchStartPoint_ = (int[][])JTool.MakeArray<int[][]>(new int[] {2, 2});
			pinchStart_ = false;
			
			scaleRatio_ = 100;
			
			// Starts empty and grows by one each time more events are delayed than fit.
			delay_ = new MotionEventRecord[0];
			delayNum_ = 0;
			lock_ = false;
			
			touchEventBuffer_ = new Vector<TouchEvent>[] {
				new Vector<TouchEvent>(),
				new Vector<TouchEvent>()
			};
			touchEventBufferNum_ = new int[2];
			
			// -1 means no component owns the current press.
			touchDownComponentId_ = -1;
		}
		
		/// <summary>
		/// タッチコンポーネント(UI、テクスト等)を追加する。BeginTouchRegistが呼ばれていないと無視される
		/// </summary>
		/// <remarks>
		/// この関数を呼び出す前に、必ずKAIROのUIComponentをKAIROのGraphicsの current_プロパティにカレントを設定する必要があります。
		/// </remarks>
		/// <param name='id'>タッチID(ペイント値と紐付く定数)</param>
		/// <param name='x'>X座標</param>
		/// <param name='y'>Y座標</param>
		/// <param name='width'>幅</param>
		/// <param name='height'>高さ</param>
		/// <param name='value'>表示フラグ</param>
		/// <param name='option'>キーボードショートカットやドラッグ機能の制御オプション</param>
		public TouchComponent AddTouchComponent(int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			Graphics.GetCurrent();
			
			// Outside registration the request is ignored and null returned, so callers must
			// accept null.
			if (!registTouch) {
				return null;
			}

			TouchComponent component = null;
			// Reuses the first pooled component that is not locked, resetting it with Init; a new
			// one is added to the pool only when all are locked.
			for (int i = 0; i < componentBuffer_.Size(); ++i) {
				if (!componentBuffer_.ElementAt(i).isLock) {
					component = componentBuffer_.ElementAt(i);
					component.Init();
					break;
				}
			}
			if (component == null) {
				componentBuffer_.Add(component = new TouchComponent());
			}

			component.surface_ = this;
			component.id = id;
			component.x = x;
			component.y = y;
			component.width = width;
			component.height = height;
			component.value = value;
			component.option = option;
			// Ties the component to the UI component current at registration; SearchTouchId
			// compares against this.
			component.component = UIComponent.Current;
			// Locked so the pool does not hand it out again; BeginTouchRegist unlocks it later
			// once hasCount allows.
			component.isLock = true;
			
			// Goes through the other overload, which repeats the registration check.
			AddTouchComponent(component);

			return component;
		}

		/// <summary>
		/// タッチコンポーネント(UI、テクスト等)を追加する。BeginTouchRegistが呼ばれていないと無視される
		/// </summary>
		/// <param name='component'>追加するタッチコンポーネント</param>
		public TouchComponent AddTouchComponent(TouchComponent component)
		{
			if (!registTouch) {
				return null;
			}

			// No duplicate check: adding the same component twice gives it two entries.
			components_.Add(component);
			
			return component;
		}
		
		/// <summary>
		/// タッチコンポーネントが登録されているかを調べます。
		/// </summary>
		/// <returns><c>true</c>, 登録されている, <c>false</c> 未登録.</returns>
		public bool ExistTouchComponent(TouchComponent component)
		{
			// Compares by key rather than by reference, so another component with the same id and
			// value also counts.
			foreach (TouchComponent v in components_)
			{
				if (v.GetKey() == component.GetKey())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// タッチコンポーネントをすべて消去する。
		/// BeginTouchRegistの呼び出し後に対象とするコンポーネントを消去する場合に使用する
		/// </summary>
		public void ClearTouchComponent()
		{
			components_.RemoveAllElements();
		}
		
		/// <summary>
		/// タッチ情報を作成する
		/// </summary>
		internal TouchPoint CreateTouchPoint(long key, float x, float y, TouchComponent component)
		{
			// Picks a pooled point that neither touch list still holds, so a live point is never
			// overwritten; otherwise grows the pool.
			TouchPoint point = null;
			for (int i = 0; i < touchListBuffer_.Size(); i++) {
				TouchPoint ito = touchListBuffer_.ElementAt(i);
				if (!startTouchList_.Contains(ito) && !lastTouchList_.Contains(ito)) {
					point = ito;
					break;
				}
			}
			if (point == null) {
				touchListBuffer_.Add(point = new TouchPoint());
			}
			point.Init(key, x, y, component);
			return point;
		}
		
		internal virtual void DoBegin()
		{
			// From here until DoEnd, incoming events are queued in delay_ instead of changing
			// start_ and last_.
			lock_ = true;
			
			// Divisor for screen-to-local conversion; scaleRatio_ 150 gives 1.5.
			double f = scaleRatio_ / 100.0f;
			
			// Clearing the list and the pool counters lets this frame reuse every event object
			// handed out in the previous one.
			touchEvents_.RemoveAllElements();
			for (int i = 0; i < touchEventBufferNum_.Length; i++) {
				touchEventBufferNum_[i] = 0;
			}
			
			// 重なりの順番に依らないように開始時にグラフィック情報を走査しリストから削除する
			for (int j = 0; j < 2; ++j) {
				// Each point in startTouchList_ and lastTouchList_ is kept only while its key
				// matches some registered component's key. Otherwise a CANCEL event
				// is queued for its component and the point is dropped. This happens before
				// sorting, so the result does not depend on overlap order.
				Vector<TouchPoint> touchList = (j == 0 ? startTouchList_ : lastTouchList_);
				// Backwards iteration keeps indices valid after RemoveElementAt.
				for (int i = touchList.Size() - 1; i >= 0; i--) {
					bool isContinue = true;
					for (int k = 0; k < components_.Size(); k++) {
						if (touchList.ElementAt(i).key == components_.ElementAt(k).GetKey()) {
							isContinue = false;
							break;
						}
					}
					if (isContinue) {
						touchEvents_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_CANCEL, touchList.ElementAt(i).component));
						touchList.RemoveElementAt(i);
					}
				}
			}

			// 優先度順にソートする
			for (int i = 0; i < components_.Size() - 1; i++) {
				// Bubble sort by ascending GetPriority. Only strictly greater priorities swap, so
				// equal priorities keep registration order; priorities 3,1,3,2 become 1,2,3,3 with
				// the first 3 still ahead of the second.
				for (int j = components_.Size() - 1; j > i; j--) {
					TouchComponent parent = components_.ElementAt(j - 1);
					TouchComponent child = components_.ElementAt(j);
					if (parent.GetPriority() > child.GetPriority()) {
						components_.SetElementAt(parent, j);
						components_.SetElementAt(child, j - 1);
					}
				}
			}
			
			// Only updated when an event arrived; otherwise the previous values stay.
			if (!last_.IsEmpty()) {
				lastTouchX = (int)((last_.x - x_) / f);
				lastTouchY = (int)((last_.y - y_) / f);
			}

			// taskBuffer_ exists only after the first DoBegin, which is why DoEvent and
			// ProcessTouchDown must follow it.
			if (taskBuffer_ == null) {
				taskBuffer_ = new Vector<TouchEvent>();
			}
			taskBuffer_.RemoveAllElements();
		}

		/// <summary>
		/// タッチイベントを2フレーム分無効化します。
		/// このメソッドをOnTouchEventの後で実行することで入力タイミングの違和感を解消できます。
		/// </summary>
		internal void ClearTouchEvent()
		{
			// DoEnd uses up one of these frames per call.
			invalidTouchFrames_ = 2;
		}

		/// <summary>
		/// 蓄積したタッチイベントを確定して配信する
		/// </summary>
		public virtual void DoEnd()
		{
			// Dropping last_ skips this frame's hit and release processing, and clearing
			// touchEvents_ discards the CANCELs queued in DoBegin.
			if (invalidTouchFrames_ > 0) {
				last_.Clear();
				touchEvents_.Clear();
				invalidTouchFrames_--;
			}
			
			double f = scaleRatio_ / 100.0f;
			
			// Marks where this frame's new events start, after any CANCELs, for placing CHECK
			// events.
			int beforeGoalEvent = touchEvents_.Size();

			if (!last_.IsEmpty()) {
			
				int motionX = (int)((last_.x - x_) / f);
				int motionY = (int)((last_.y - y_) / f);
				
				// 残っているタッチポイントをリリース扱いにする
				for (int i = lastTouchList_.Size() - 1; i >= 0; i--) {
					TouchPoint point = lastTouchList_.ElementAt(i);
					int index = taskBuffer_.Size();
					for (int j = 0; j < taskBuffer_.Size(); j++) {
						TouchEvent e = taskBuffer_.ElementAt(j);
						if (e.component.GetKey() == point.key) {
							if (e.IsPositive()) {
								index = -1;
							} else {
								index = j + 1;
							}
						}
					}
					if (index != -1) {
						// The component is looked up again by id and value among this frame's
						// registrations; if it is no longer registered no release is sent.
						TouchComponent component = GetComponent(point.id, point.value);
						if (component != null) {
							taskBuffer_.InsertElementAt(CreateTouchEvent(TouchEvent.TOUCHEVENT_RELEASE, component), index);
							//前回はプレスされている物だけ
							if (CheckTouchKey(startTouchList_, component.GetKey())) {
								// RELEASEOUT goes directly after its RELEASE.
								taskBuffer_.InsertElementAt(CreateTouchEvent(TouchEvent.TOUCHEVENT_RELEASEOUT, component),index + 1);
							}
						}
					}
				}
				// Rebuilt from scratch: a component is held this frame exactly when some positive
				// event for it is in taskBuffer_, recorded at the current local position.
				lastTouchList_.RemoveAllElements();

				// 特定の座標に反応するUI
				for (int i = 0; i < components_.Size(); i++) {
					TouchComponent component = components_.ElementAt(i);

					bool isHit = false;
					for (int j = taskBuffer_.Size() - 1; j >= 0; j--) {
						TouchEvent evt = taskBuffer_.ElementAt(j);
						if (evt.component == component && evt.IsPositive()) {
							isHit = true;
							break;
						}
					}
					if (isHit) {
						lastTouchList_.Add(
							CreateTouchPoint(component.GetKey(), motionX, motionY, component));
					}
				}
				// 判定しないとき
				for (int i = startTouchList_.Size() - 1; i >= 0; i--) {
					TouchPoint p = startTouchList_.ElementAt(i);
					bool isCheck = true;
					for (int j = 0; j < lastTouchList_.Size(); j++) {
						TouchPoint l = lastTouchList_.ElementAt(j);
						if (p.key == l.key) {
							isCheck = false;
							break;
						}
					}
					if (isCheck) {
						startTouchList_.RemoveElementAt(i);
					}
				}

				// Cleared after this frame's DoEvent calls have had their chance to emit
				// PINCH_START.
				pinchStart_ = false;

				// The task buffer follows the CANCELs queued in DoBegin.
				for (int i = 0; i < taskBuffer_.Size(); i++) {
					touchEvents_.Add(taskBuffer_.ElementAt(i));
				}
				
				// sync flag
				touch_ = last_.action == MotionEvent.ACTION_DOWN || last_.action == MotionEvent.ACTION_MOVE;
				// Once the pointer is up or cancelled, nothing stays held or pressed for the next
				// frame.
				if (!touch_) {
					lastTouchList_.RemoveAllElements();
					startTouchList_.RemoveAllElements();
				}
			}

			//今回タッチされている物
			for (int i = 0; i < lastTouchList_.Size(); i++) {
				TouchPoint point = lastTouchList_.ElementAt(i);

				// PositiveEventの次に入れる
				int index = -1;
				// Searches only this frame's new events; each CHECK is inserted right after the
				// first positive one, or appended when there is none.
				for (int j = beforeGoalEvent; j < touchEvents_.Size(); j++) {
					if (touchEvents_.ElementAt(j).IsPositive()) {
						index = j + 1;
						break;
					}
				}
				if (index == -1) {
					index = touchEvents_.Size();
				}

				// Prefers the currently registered component with the same id and value, so the
				// event refers to this frame's object rather than the one stored when the point
				// was created.
				TouchComponent component = point.component;
				foreach (TouchComponent v in components_) {
					if (v.id == point.component.id && v.value == point.component.value) {
						component = v;
						break;
					}
				}
				
				touchEvents_.InsertElementAt(
					CreateTouchEvent(TouchEvent.TOUCHEVENT_CHECK, component), index);
			}

			// Falls back to last2_ so CHECK events in a frame without input still get the last
			// known position.
			MotionEventRecord lastEvent = !last_.IsEmpty() ? last_ : last2_;
			if (!lastEvent.IsEmpty()) {
				int lastX = (int)((lastEvent.x - x_) / f);
				int lastY = (int)((lastEvent.y - y_) / f);
				float speedX = 0.0f;
				float speedY = 0.0f;
				// Speed is raw delta per time unit and is not scaled by f; deltaX 30 over
				// deltaTime 10 gives speedX 3. A zero or negative deltaTime leaves speed at 0.
				if (lastEvent.deltaTime > 0) {
					speedX = lastEvent.deltaX / lastEvent.deltaTime;
					speedY = lastEvent.deltaY / lastEvent.deltaTime;
				}
				for (int i = 0; i < touchEvents_.Size(); i++) {
					TouchEvent evt = touchEvents_.ElementAt(i);
					// CANCEL events are not given this position or speed.
					if (evt.type != TouchEvent.TOUCHEVENT_CANCEL) {
						evt.x = lastX;
						evt.y = lastY;
						evt.speedX = speedX;
						evt.speedY = speedY;
					}
				}
			}
			
			// Walks hooks from the end: hooks of killed forms are removed, and the most recently
			// registered hook of the top form becomes the main handler.
			var currentForm = FormManagerBase.GetInstance().GetTopForm();
			OnTouchEventDelegate mainTouchEventHandler = null;
			for (int i = touchEventHooks_.Count-1; i >= 0; i--) {
				if(touchEventHooks_[i].form_.formProcMode_ == FormBase.KILL) {
					// 自身が終了したフォームはイベントを転送しない
					touchEventHooks_.RemoveAt(i);
				} else if (mainTouchEventHandler == null && touchEventHooks_[i].form_ == currentForm) {
					mainTouchEventHandler = touchEventHooks_[i].method_;
				}
			}

			// Each event is removed before it is handled, so the Get...Event queries called from a
			// handler see only events still waiting. A component's own onTouchEvent callback takes
			// the event exclusively; otherwise the main hook may consume it by returning false,
			// and OnTouchEvent runs when it returns true or no hook matched.
			while (touchEvents_.Size() > 0) {
				var evt = touchEvents_.FirstElement();
				touchEvents_.RemoveElementAt(0);
				if(evt.component != null && evt.component.option != null && evt.component.option.onTouchEvent != null) {
					evt.component.option.onTouchEvent(evt);
				} else if(mainTouchEventHandler == null || mainTouchEventHandler(evt)) {
					OnTouchEvent(evt);
				}
			}
			// Keeps the last non-empty event for frames without input.
			if (!last_.IsEmpty()) {
				last2_.Copy(this, last_);
			}
			
			start_.Clear();
			last_.Clear();
			
			// Unlocking before the replay lets the delayed events fill start_ and last_ for the
			// next frame instead of being queued again.
			lock_ = false;
			for (int i = 0; i < delayNum_; i++) {
				OnReceiveTouchEvent(delay_[i]);
			}
			delayNum_ = 0;
			
			// Releasing the press owner takes two frames: once no touch or left mouse button is
			// down a flag is set, and the id is cleared at the end of the following DoEnd, so the
			// frame right after release still filters interrupting components.
			if (delayEraseTouchDownComponentId_)
			{
				touchDownComponentId_ = -1;
				delayEraseTouchDownComponentId_ = false;
			}
			if (touchDownComponentId_ != -1 && UnityEngine.Input.touchCount == 0 && !UnityEngine.Input.GetMouseButton(0))
			{
				delayEraseTouchDownComponentId_ = true;
			}
		}
		
		/// <summary>
		/// タッチイベントを処理する
		/// </summary>
		/// <param name='evt'>
		/// 実行するイベント種別
		/// </param>
		protected abstract void OnTouchEvent(TouchEvent evt);
		
		/// <summary>
		/// Tests one component against this frame's input and queues its events in taskBuffer_.
		/// Returns false when nothing arrived, the latest point misses the component's rectangle,
		/// another press owner filters it, or it carries TOUCH_STATE_DELAY; otherwise true.
		/// </summary>
		internal virtual bool DoEvent(TouchComponent c)
		{
			if (last_.IsEmpty()) {
				return false;
			}
			
			double f = scaleRatio_ / 100.0f;
			
			int lastMotionX = (int)((last_.x - x_) / f);
			int lastMotionY = (int)((last_.y - y_) / f);
			
			int beginMotionX = (int)((start_.x - x_) / f);
			int beginMotionY = (int)((start_.y - y_) / f);
			int action = last_.action;

			TouchOption option = c.option;
			
			// Only the latest position decides a hit; the start position matters only through
			// isStartHit.
			if (!CheckHitPointRect(lastMotionX, lastMotionY, c.x, c.y, c.width, c.height)) {
				return false;
			}
			
			bool isStartHit = CheckHitPointRect(beginMotionX, beginMotionY, c.x, c.y, c.width, c.height);
			
			// isContainsLastTouch means the component was held after the previous frame;
			// startTouchIndex is its press point, or -1 if it was never pressed.
			bool isContainsLastTouch = CheckTouchKey(lastTouchList_, c.GetKey());
			int startTouchIndex = SearchTouchKey(startTouchList_, c.GetKey());
			SearchTouchKey(lastTouchList_, c.GetKey());
			
			// Marks where this component's events begin, for placing pinch events.
			int beforeGoalEvent = taskBuffer_.Size();
			
			TouchEvent pressOut = null;
			
			// A component with TOUCH_STATE_INTREF_TRANSITION is ignored while another component
			// owns the press, except on a new DOWN.
			if (c.Check(TouchComponent.TOUCH_STATE_INTREF_TRANSITION) && action != MotionEvent.ACTION_DOWN && touchDownComponentId_ != -1 && touchDownComponentId_ != c.id)
			{
				// 割り込みタッチが無効化された場合
				return false;
			}
			
			switch (action) {
			case MotionEvent.ACTION_DOWN:
				// ACTION_DOWNが連続した場合はタッチ開始情報生成をスキップ
				if (!isContainsLastTouch) {
					taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_CHECKIN, c));
					// A PRESS is only sent if the component has no press point yet, and it makes
					// this component the press owner.
					if (startTouchIndex == -1) {
						touchDownComponentId_ = c.id;
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_PRESS, c));
						startTouchList_.Add(CreateTouchPoint(c.GetKey(), lastMotionX, lastMotionY, c));
						startTouchIndex = startTouchList_.Size() - 1;
					}
				}
				break;
			case MotionEvent.ACTION_UP:
				// Release over a held component: a finger that moved less than 15 units from the
				// press point (squared distance under 225) clicks. From (100,100) to (110,108)
				// gives 164, a click; to (112,110) gives 244, which is handled as a drag with UP
				// queued after the drag events.
				if (isContainsLastTouch) {
					if (startTouchIndex != -1) {
						TouchPoint p = startTouchList_.ElementAt(startTouchIndex);
						float x = p.x - lastMotionX;
						float y = p.y - lastMotionY;
						if (x * x + y * y < 225) {
							taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_CLICK, c));
						} else {
							pressOut = CreateTouchEvent(TouchEvent.TOUCHEVENT_UP, c);
							// 移動量が大きい場合はドラッグとして処理し、最後にUPを送る
							goto case MotionEvent.ACTION_MOVE;
						}
					}
					// For a click UP follows CLICK; with no press point only UP is sent.
					taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_UP, c));
				} else {
					// Down and up fell into the same frame on this component, so the whole
					// sequence from PRESS to RELEASEOUT is queued at once; otherwise the finger
					// was released here after entering from elsewhere.
					if (isStartHit && start_.action == MotionEvent.ACTION_DOWN) {
						touchDownComponentId_ = c.id;
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_PRESS, c));
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_CLICK, c));
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_UP, c));
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_RELEASE, c));
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_RELEASEOUT, c));
					}else {
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_CHECKIN, c));
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_UP, c));
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_RELEASE, c));
					}
				}
				break;
			case MotionEvent.ACTION_MOVE:
				// Held and pressed: one drag event per move, chosen from the option in the order
				// grid, cell, then plain drag.
				if (isContainsLastTouch) {
					if (startTouchIndex != -1) {
						TouchPoint p = startTouchList_.ElementAt(startTouchIndex);
						int dx = 0;
						int dy = 0;
						if (option != null) {
							// Grid steps truncate toward zero: with dragGridW 40, base 100 and x
							// 185, gx is 85 and dx is 2. The base then moves by 2 * 40 to 180, so
							// the remaining 5 units count toward the next step.
							if (option.dragGridW > 0 || option.dragGridH > 0) {
								float gx = lastMotionX - p.dragBaseX;
								float gy = lastMotionY - p.dragBaseY;
								if (option.dragGridW > 0) {
									dx = (int)(gx / option.dragGridW);
								}
								if (option.dragGridH > 0) {
									dy = (int)(gy / option.dragGridH);
								}
							}
						}
						if (dx != 0 || dy != 0) {
							TouchEvent evt = CreateTouchEvent(TouchEvent.TOUCHEVENT_DRAG_GRID, c);
							evt.dx = dx;
							evt.dy = dy;
							taskBuffer_.Add(evt);
							// ちょっとずれてたコンポーネントを指で掴んだのを補正する
							p.dragBaseX += dx * option.dragGridW;
							p.dragBaseY += dy * option.dragGridH;
						} else if (option != null && option.dragCell != null) {
							TouchEvent evt = CreateTouchEvent(TouchEvent.TOUCHEVENT_DRAG_CELL, c);
							if (option.dragCell[4] > 1) {
								evt.dx = (int)((lastMotionX - option.dragCell[0]) / ((float)option.dragCell[2] / option.dragCell[4]));
							}
							if (option.dragCell[5] > 1) {
								evt.dy = (int)((lastMotionY - option.dragCell[1]) / ((float)option.dragCell[3] / option.dragCell[5]));
							}
							// With at least eight entries, dragCell[6] and [7] merge a run of
							// indices: values strictly between ux and ux+dex collapse to ux and
							// larger ones shift down by dex-1. With ux 1 and dex 3, indices 2 and
							// 3 become 1 and 4 becomes 2; the same pair is applied to dy.
							if (7 < option.dragCell.Length) {
								int ux = option.dragCell[6], dex = option.dragCell[7];
								if (ux < evt.dx && evt.dx < (ux + dex)) {
									evt.dx = ux;
								} else if ((ux + dex) <= evt.dx) {
									evt.dx -= (dex - 1);
								}
								
								if (ux < evt.dy && evt.dy < (ux + dex)) {
									evt.dy = ux;
								} else if ((ux + dex) <= evt.dy) {
									evt.dy -= (dex - 1);
								}
							}
							// Clamps each index to 0 through count-1, so dx 5 with dragCell[4] 3
							// becomes 2 and a finger before the origin gives 0.
							if (evt.dx >= option.dragCell[4]) {
								evt.dx = option.dragCell[4] - 1;
							}
							if (evt.dx < 0) {
								evt.dx = 0;
							}
							if (evt.dy >= option.dragCell[5]) {
								evt.dy = option.dragCell[5] - 1;
							}
							if (evt.dy < 0) {
								evt.dy = 0;
							}
							taskBuffer_.Add(evt);
						} else {
							// Plain drag offsets are measured from the press point, so they are
							// cumulative, not per move.
							TouchEvent evt = CreateTouchEvent(TouchEvent.TOUCHEVENT_DRAG, c);
							evt.dx = (int)(lastMotionX - p.x);
							evt.dy = (int)(lastMotionY - p.y);
							taskBuffer_.Add(evt);
						}
					} else {
						// Held but without a press point: the finger dragged into the component.
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_DRAGIN, c));
					}
				} else {
					// Entering the component: if the touch began here with a DOWN in this frame,
					// it is pressed now, a drag from the start position is sent, and the press
					// point is replaced by one at the current position.
					taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_CHECKIN, c));					
					if (isStartHit && start_.action == MotionEvent.ACTION_DOWN) {
						touchDownComponentId_ = c.id;
						taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_PRESS, c));
						TouchEvent evt = CreateTouchEvent(TouchEvent.TOUCHEVENT_DRAG, c);
						evt.dx = lastMotionX - beginMotionX;
						evt.dy = lastMotionY - beginMotionY;
						taskBuffer_.Add(evt);
						if (startTouchIndex != -1) {
							startTouchList_.RemoveElementAt(startTouchIndex);
						}
						startTouchList_.Add(CreateTouchPoint(c.GetKey(), lastMotionX, lastMotionY, c));
						startTouchIndex = startTouchList_.Size() - 1;
					}
				}
				break;
			case MotionEvent.ACTION_OUTSIDE:
			default:
				break;
			}
			// A deferred UP from a long release goes after the drag events.
			if (pressOut != null) {
				taskBuffer_.Add(pressOut);
			}
			
			// pinchDistance_ / f is nonzero exactly when a span change is pending. Pinch events go
			// only to a component containing both start points, inserted after the leading
			// positive events this call queued; pinchDistance_ is then zeroed, so the first such
			// component processed receives it. Points stay in screen pixels; only pinch is divided
			// by f.
			if (multiTouchEnable_ && (pinchDistance_ / f != 0)) {
				int[][] start = pinchStartPoint_;
				int p1x = (int)((start[0][0] - x_) / f);
				int p1y = (int)((start[0][1] - y_) / f);
				int p2x = (int)((start[1][0] - x_) / f);
				int p2y = (int)((start[1][1] - y_) / f);
				if (CheckHitPointRect(p1x, p1y, c.x, c.y, c.width, c.height)
					&& CheckHitPointRect(p2x, p2y, c.x, c.y, c.width, c.height)) {
					int index = beforeGoalEvent;
					for (; index < taskBuffer_.Size(); index++) {
						if (!taskBuffer_.ElementAt(index).IsPositive()) {
							break;
						}
					}
					if (pinchStart_) {
						TouchEvent pinchStart = CreateTouchEvent(TouchEvent.TOUCHEVENT_PINCH_START, c);
						pinchStart.pinch = 0;
						JSystem.Arraycopy(pinchStartPoint_[0], 0, pinchStart.pinchPointBegin_[0], 0, 2);
						JSystem.Arraycopy(pinchStartPoint_[1], 0, pinchStart.pinchPointBegin_[1], 0, 2);
						JSystem.Arraycopy(pinchPointer_[0], 0, pinchStart.pinchPointNow_[0], 0, 2);
						JSystem.Arraycopy(pinchPointer_[1], 0, pinchStart.pinchPointNow_[1], 0, 2);
						taskBuffer_.InsertElementAt(pinchStart, index++);
					}
					TouchEvent pinch = CreateTouchEvent(TouchEvent.TOUCHEVENT_PINCH, c);
					pinch.pinch = (int)(pinchDistance_ / f);
					JSystem.Arraycopy(pinchStartPoint_[0], 0, pinch.pinchPointBegin_[0], 0, 2);
					JSystem.Arraycopy(pinchStartPoint_[1], 0, pinch.pinchPointBegin_[1], 0, 2);
					JSystem.Arraycopy(pinchPointer_[0], 0, pinch.pinchPointNow_[0], 0, 2);
					JSystem.Arraycopy(pinchPointer_[1], 0, pinch.pinchPointNow_[1], 0, 2);
					taskBuffer_.InsertElementAt(pinch, index++);
					pinchDistance_ = 0;
				}
			}
			
			// The events stay queued; only the return value changes.
			if (c.Check(TouchComponent.TOUCH_STATE_DELAY)) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// タッチイベント受付を開始する
		/// </summary>
		/// <param name='g'>
		/// 描画するグラフィックオブジェクト
		/// </param>
		public virtual void BeginTouchRegist(Graphics g)
		{
			// Frees pooled components whose hasCount has run out so AddTouchComponent can reuse
			// them, then re-locks every component still registered or referenced by a touch point,
			// including its option, so those are not handed out while still in use.
			for (int i = 0; i < componentBuffer_.Size(); i++) {
				TouchComponent component = componentBuffer_.ElementAt(i);
				if (component.hasCount <= 0) {
					component.isLock = false;
				}
			}
			
			for (int i = 0; i < components_.Size(); i++) {
				TouchComponent component = components_.ElementAt(i);
				component.isLock = true;
				if (component.option != null) {
					component.option.Lock = true;
				}
			}
			for (int i = 0; i < startTouchList_.Size(); i++) {
				TouchComponent component = startTouchList_.ElementAt(i).component;
				if (component != null) {
					component.isLock = true;
					if (component.option != null) {
						component.option.Lock = true;
					}
				}
			}
			for (int i = 0; i < lastTouchList_.Size(); i++) {
				TouchComponent component = lastTouchList_.ElementAt(i).component;
				if (component != null) {
					component.isLock = true;
					if (component.option != null) {
						component.option.Lock = true;
					}
				}
			}

			registTouch = true;
		}
		
		/// <summary>
		/// タッチイベント受付を終了する
		/// </summary>
		public virtual void EndTouchRegist(Graphics g)
		{
			// Only the explicit flag is cleared; registTouch can still be true through the
			// Graphics check.
			registTouch = false;
		}

		/// <summary>
		/// GUI問わず、タッチ受付（UIComponentクラス）を全域で有効無効に設定
		/// </summary>
		public virtual void SetTouchRegistEnable(bool enable) {
			registTouch = enable;
		}

		/// <summary>
		/// タッチ受付（KAIROのStaticGUIクラス）が有効かどうかを返す
		/// </summary>
		public bool registTouch {
			// Registration is also open whenever the current Graphics is not a GUI one, even
			// outside BeginTouchRegist.
			get {
				if (registTouch_) return true;
				if (Graphics.current_ != null && !Graphics.current_.IsGUI())
				{
					return true;
				}
				return false;
			}
			set { registTouch_ = value; }
		}
		
		bool registTouch_ = false;
		/// <summary>
		/// Frames left in which DoEnd discards input; set by ClearTouchEvent.
		/// </summary>
		int invalidTouchFrames_;
		
		/// <summary>
		/// graphics_ is visible to GetGameWidth and GetGameHeight only during Draw. The
		/// window-scale stacks start empty for each draw and are emptied afterwards, even when Draw
		/// throws.
		/// </summary>
		internal void OnDraw(Graphics g)
		{
			graphics_ = g;
			windowsScaleBackup_.Clear(); windowsScaleGraphics_.Clear();
			try {
				Draw(g);
			}
			finally {
				graphics_ = null;
				windowsScaleBackup_.Clear(); windowsScaleGraphics_.Clear();
			}
		}

		/// <summary>
		/// Draw the specified g.
		/// </summary>
		/// <param name='g'>
		/// 描画用のGraphicsのインスタンス
		/// </param>
		public abstract void Draw(Graphics g);
		
		/// <summary>
		/// UiApplicationがゲーム用サーフェイスか
		/// </summary>
		/// <returns>
		/// ゲーム用サーフェイスならtrue
		/// </returns>
		public abstract bool IsGameSurface();
		
		/// <summary>
		/// 端末が横向きに回転したときの処理
		/// </summary>
		public abstract void RotateClear();
		
		/// <summary>
		/// タッチイベント中か
		/// </summary>
		/// <returns>
		/// タッチイベント中である場合、true
		/// </returns>
		public bool IsTouch()
		{
			return touch_;
		}
		
		/// <summary>
		/// マルチタッチが可能か
		/// </summary>
		/// <returns>
		/// マルチタッチが可能ならtrue
		/// </returns>
		public bool IsMultiTouchEnable()
		{
			return multiTouchEnable_;
		}
		
		/// <summary>
		/// 描画順（奥から）を保持しているタッチコンポーネントの数を返す
		/// </summary>
		/// <returns>
		/// 描画順（奥から）を保持しているタッチコンポーネントの数
		/// </returns>
		public int GetComponentLength()
		{
			Graphics.GetCurrent();
			return components_.Size();
		}
		
		/// <summary>
		/// タッチコンポーネント(描画順)を返す
		/// </summary>
		/// <returns>
		/// タッチコンポーネント(描画順)
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		public TouchComponent GetComponent(int index)
		{
			Graphics.GetCurrent();
			return components_.ElementAt(index);
		}
		
		/// <summary>
		/// タッチコンポーネント(idとvalue)を返す。見つからなければnullを返す
		/// </summary>
		public TouchComponent GetComponent(int id, int value)
		{
			// Returns the first match in components_ order, which after DoBegin is ascending
			// priority.
			int l = GetComponentLength();
			for (int i = 0; i < l; i++) {
				TouchComponent component = GetComponent(i);
				if (component.id == id && component.value == value) {
					return component;
				}
			}
			return null;
		}
		
		/// <summary>
		/// タッチコンポーネント(id)を返す。見つからなければnullを返す
		/// </summary>
		public TouchComponent GetComponentId(int id)
		{
			int l = GetComponentLength();
			for (int i = 0; i < l; i++) {
				TouchComponent component = GetComponent(i);
				if (component.id == id) {
					return component;
				}
			}
			return null;
		}
		
		/// <summary>
		/// 指定のタッチコンポーネント(idとvalue)がタッチされているか調べる
		/// </summary>
		public bool CheckTouch(int id, int value) {
			// Looks in the points held after the last DoEnd, using the key TouchComponent.GetKey
			// builds from id and value.
			return CheckTouchKey(lastTouchList_, TouchComponent.GetKey(id, value));
		}
		
		/// <summary>
		/// 指定のタッチコンポーネント(id)がタッチされているか調べる
		/// </summary>
		public bool CheckTouch(int id) {
			return CheckTouchId(lastTouchList_, id);
		}
		
		/// <summary>
		/// 指定のタッチコンポーネント(idとvalue)が、タッチ開始したかを調べる
		/// </summary>
		public bool CheckFirstTouch(int id, int value) {
			// Same check against press points, touches that started on the component and are still
			// tracked.
			return CheckTouchKey(startTouchList_, TouchComponent.GetKey(id, value));
		}
		
		/// <summary>
		/// 指定のタッチコンポーネント(id)が、タッチ開始したかを調べる
		/// </summary>
		public bool CheckFirstTouch(int id) {
			return CheckTouchId(startTouchList_, id);
		}
		
		/// <summary>
		/// 指定のタッチキーのタッチポイントの位置を返す
		/// </summary>
		int SearchTouchKey(Vector<TouchPoint> list, long key)
		{
			for (int i = 0; i < list.Size(); i++) {
				if (list.ElementAt(i).key == key) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// 指定のタッチIDのタッチポイントの位置を返す
		/// </summary>
		int SearchTouchId(Vector<TouchPoint> list, int id)
		{
			for (int i = 0; i < list.Size(); i++) {
				TouchPoint p = list.ElementAt(i);
				// Id lookups are narrowed to points registered under the UI component that is
				// current now, so CheckTouch(id) and CheckFirstTouch(id) answer for the calling UI
				// component only.
				if (p.id == id && p.component.component == UIComponent.Current) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 指定のタッチキーが、端末にタッチされているか調べる
		/// </summary>
		bool CheckTouchKey(Vector<TouchPoint> list, long key)
		{
			return SearchTouchKey(list, key) != -1;
		}
		
		/// <summary>
		/// 指定のタッチキーが、端末にタッチされているか調べる
		/// </summary>
		bool CheckTouchId(Vector<TouchPoint> list, int id)
		{
			return SearchTouchId(list, id) != -1;
		}

		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected Vector<TouchEvent> GetTouchEventsId(int id)
		{
			return GetTouchEventsId(id, -1);
		}

		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected Vector<TouchEvent> GetTouchEventsId(int id, int type)
		{
			// Collects matching events from touchEvents_ in order; a type of -1 matches every
			// type. During dispatch only events not yet delivered are found.
			Vector<TouchEvent> list = new Vector<TouchEvent>();
			for (int i = 0; i < touchEvents_.Size(); i++) {
				TouchEvent evt = touchEvents_.ElementAt(i);
				if (evt.component.id == id) {
					if (type == -1 || evt.type == type) {
						list.Add(evt);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected Vector<TouchEvent> GetTouchEventsKey(long key)
		{
			return GetTouchEventsKey(key, -1);
		}
		
		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected Vector<TouchEvent> GetTouchEventsKey(long key, int type)
		{
			Vector<TouchEvent> list = new Vector<TouchEvent>();
			for (int i = 0; i < touchEvents_.Size(); i++) {
				TouchEvent evt = touchEvents_.ElementAt(i);
				if (evt.component.GetKey() == key) {
					if (type == -1 || evt.type == type) {
						list.Add(evt);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected TouchEvent GetTouchEventId(int id)
		{
			return GetTouchEventId(id, -1);
		}
		
		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected TouchEvent GetTouchEventId(int id, int type)
		{
			// Returns the first match, or null.
			for (int i = 0; i < touchEvents_.Size(); i++) {
				TouchEvent evt = touchEvents_.ElementAt(i);
				if (evt.component.id == id) {
					if (type == -1 || evt.type == type) {
						return evt;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected TouchEvent GetTouchEventKey(long key)
		{
			return GetTouchEventKey(key, -1);
		}
		
		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected TouchEvent GetTouchEventKey(long key, int type)
		{
			for (int i = 0; i < touchEvents_.Size(); i++) {
				TouchEvent evt = touchEvents_.ElementAt(i);
				if (evt.component.GetKey() == key) {
					if (type == -1 || evt.type == type) {
						return evt;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected TouchEvent GetTouchEventFlag(int flag)
		{
			return GetTouchEventFlag(flag, -1);
		}
		
		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected TouchEvent GetTouchEventFlag(int flag, int type)
		{
			for (int i = 0; i < touchEvents_.Size(); i++) {
				TouchEvent evt = touchEvents_.ElementAt(i);
				// Matches events whose component has the given flag set according to Check.
				if (evt.component.Check(flag)) {
					if (type == -1 || evt.type == type) {
						return evt;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected Vector<TouchEvent> GetTouchEventsFlag(int flag)
		{
			return GetTouchEventsFlag(flag, -1);
		}

		/// <summary>
		/// タッチイベントを取得する
		/// </summary>
		protected Vector<TouchEvent> GetTouchEventsFlag(int flag, int type)
		{
			Vector<TouchEvent> list = new Vector<TouchEvent>();
			for (int i = 0; i < touchEvents_.Size(); i++) {
				TouchEvent evt = touchEvents_.ElementAt(i);
				if (evt.component.Check(flag)) {
					if (type == -1 || evt.type == type) {
						list.Add(evt);
					}
				}
			}
			return list;
		}
		
		protected TouchEvent CreateTouchEvent(int type)
		{
			return CreateTouchEvent(type, null);
		}
		
		protected TouchEvent CreateTouchEvent(int type, TouchComponent component)
		{
			// Pinch events come from the second pool because only those get point arrays.
			int index = 0;
			if (type == TouchEvent.TOUCHEVENT_PINCH || type == TouchEvent.TOUCHEVENT_PINCH_START ) {
				index = 1;
			}
			// Grows the pool by one when every pooled event is already handed out this frame.
			if (touchEventBufferNum_[index] >= touchEventBuffer_[index].Size()) {
				touchEventBuffer_[index].Add(new TouchEvent());
			}
			TouchEvent e = touchEventBuffer_[index].ElementAt(touchEventBufferNum_[index]);
			touchEventBufferNum_[index]++;
			// Pinch arrays are allocated once per pooled event and kept across reuses.
			if(index == 1 && e.pinchPointBegin_ == null) {
				e.pinchPointBegin_ = (int[][])JTool.MakeArray<int[][]>(new int[] {2, 2});
				e.pinchPointNow_ = (int[][])JTool.MakeArray<int[][]>(new int[] {2, 2});
			}
			e.Init();
			e.type = type;
			e.component = component;
			return e;
		}
		
		/// <summary>
		/// サーフェイスの拡大率を設定する
		/// </summary>
		public void SetScaleRatio(float scale)
		{
			scaleRatio_ = scale;
		}
		
		/// <summary>
		/// サーフェイスの拡大率を返す
		/// </summary>
		public float GetScaleRatio()
		{
			return scaleRatio_;
		}
		
		/// <summary>
		/// サーフェイスのX座標を設定する
		/// </summary>
		public void SetX(int x)
		{
			x_ = x;
		}
		
		/// <summary>
		/// サーフェイスのＸ座標を返す
		/// </summary>
		public int GetX()
		{
			return x_;
		}
		
		/// <summary>
		/// サーフェイスのＹ座標を設定する
		/// </summary>
		public void SetY(int y)
		{
			y_ = y;
		}
		
		/// <summary>
		/// サーフェイスのＹ座標を返す
		/// </summary>
		public int GetY()
		{
			return y_;
		}
		
		/// <summary>
		/// サーフェイスの幅を設定する
		/// </summary>
		public void SetWidth(int width)
		{
			width_ = width;
		}
		
		/// <summary>
		/// サーフェイスの幅を返す
		/// </summary>
		public int GetWidth()
		{
			return width_;
		}
		
		/// <summary>
		/// サーフェイスの高さを設定する
		/// </summary>
		public void SetHeight(int height)
		{
			height_ = height;
		}
		
		/// <summary>
		/// サーフェイスの高さを返す
		/// </summary>
		public int GetHeight()
		{
			return height_;
		}
		
		/// <summary>
		/// サーフェイスの位置を設定する
		/// </summary>
		public void SetLocation(int x, int y)
		{
			this.x_ = x;
			this.y_ = y;
		}
		
		/// <summary>
		/// サーフェイスのサイズを設定する
		/// </summary>
		public void SetSize(int width, int height)
		{
			this.width_ = width;
			this.height_ = height;
		}
		
		/// <summary>
		/// GameSurfaceの論理幅を返す
		/// </summary>
		public virtual int GetGameWidth()
		{
			// Logical width is pixels times 100 over scale, with 0.01 added before truncation;
			// width 1280 at scale 200 gives 640. If the Graphics being drawn has another scale the
			// result is multiplied by scaleRatio_ / that scale, so at graphics scale 100 the 640
			// becomes 1280.
			int result = (int)((GetWidth() * 100 / GetScaleRatio()) + 0.01f);
			
			if (graphics_ != null) {
				if (graphics_.GetScale() != GetScaleRatio()) {
					result = (int) (result * 100 / (graphics_.GetScale()
							* 100.0f / GetScaleRatio()));
				}
			}
			return result;
		}
		
		/// <summary>
		/// GameSurfaceの論理高さを返す
		/// </summary>
		public virtual int GetGameHeight()
		{
			// Same calculation as GetGameWidth, applied to the height.
			int result = (int)((GetHeight() * 100 / GetScaleRatio()) + 0.01f);
			
			if (graphics_ != null) {
				if (graphics_.GetScale() != GetScaleRatio()) {
					result = (int) (result * 100 / (graphics_.GetScale()
							* 100.0f / GetScaleRatio()));
				}
			}
			return result;
		}
		
		/// <summary>
		/// ウィンドウ内描画モード開始を宣言する
		/// </summary>
		public void BeginWindow(Graphics g)
		{
			// Percent of the viewport covered by the logical size, each capped at 100: 640 x 360
			// in a 1280 x 800 viewport gives 50 and 45, and the smaller, 45, is used.
			int[] viewportSize = IApplication.GetCurrentApp().GetViewport();
			int gw = GetGameWidth();
			int gh = GetGameHeight();
			// ゲームと端末の物理解像度を比率で保持(%)
			int xper = gw * 100 / viewportSize[0];
			int yper = gh * 100 / viewportSize[1];
			if (xper > 100) {
				xper = 100;
			}
			if (yper > 100) {
				yper = 100;
			}
			// ゲームの論理解像度の低い方を選択し、全画面の物理解像度で描画できる場合は拡縮しない
			int per = xper > yper ? yper : xper;
			// At 100 nothing is pushed and IsWindowMode stays as it was.
			if (per == 100) {
				return;
			}
			
			// Saves the current scale before changing it so EndWindow can restore it; the new
			// scale is scaleRatio_ * per / 100, e.g. 200 * 45 / 100 = 90.
			windowsScaleGraphics_.Add(g);
			windowsScaleBackup_.Add(g.GetScale());
			// 端末解像度からゲームの論理解像度比で拡縮する
			g.Scale(GetScaleRatio() * per / 100.0f);
		}
		
		/// <summary>
		/// ウィンドウ内描画モード終了を宣言する
		/// </summary>
		public void EndWindow()
		{
			// Restores the most recently saved scale onto its Graphics and pops both stacks; with
			// nothing saved it does nothing.
			if (windowsScaleBackup_.Count > 0 && windowsScaleGraphics_.Count > 0) {
				float currentScale = windowsScaleBackup_[windowsScaleBackup_.Count - 1];
				windowsScaleGraphics_.Last().Scale(currentScale);
				windowsScaleGraphics_.RemoveAt(windowsScaleGraphics_.Count - 1);
				windowsScaleBackup_.RemoveAt(windowsScaleBackup_.Count - 1);
			}
		}
		
		/// <summary>
		/// ウィンドウ内描画モードであるか返す
		/// </summary>
		public bool IsWindowMode()
		{
			return (windowsScaleBackup_.Count > 0 && windowsScaleGraphics_.Count > 0);
		}
		
		/// <summary>
		/// 矩形とポイントがヒットしているか返す
		/// </summary>
		protected bool CheckHitPointRect(int x, int y, int rcx, int rcy, int rcw, int rch)
		{
			// Half-open rectangle: with x 10 and width 20, x 10 through 29 hit and 30 misses.
			return rcx <= x && x < rcx + rcw && rcy <= y && y < rcy + rch;
		}
		
		object OnReceiveTouchEvent_lock1 = new object();

		/// <summary>
		/// サーフェイスのタッチイベントを受け取る
		/// </summary>
		/// <remarks>
		/// UiApplicationから呼び出される
		/// </remarks>
		public virtual void OnReceiveTouchEvent(MotionEvent evt)
		{
			// Copies the platform event into the shared scratch record, then processes it as a
			// record; the record overload copies again, so the scratch is not kept.
			lock (OnReceiveTouchEvent_lock1) {
				onReceiveTouchEvent_tmp.Copy(this, evt);
				OnReceiveTouchEvent(onReceiveTouchEvent_tmp);
			}
		}
		
		object OnReceiveTouchEvent_lock2 = new object();
		public void OnReceiveTouchEvent(MotionEventRecord evt)
		{
			lock (OnReceiveTouchEvent_lock2) {
				// During frame processing the event is copied into delay_ for DoEnd to replay;
				// growing by one slot at a time keeps earlier slots and their records.
				if (lock_) {
					if (delayNum_ >= delay_.Length) {
						MotionEventRecord[] tmp = new MotionEventRecord[delay_.Length + 1];
						JSystem.Arraycopy(delay_, 0, tmp, 0, delay_.Length);
						tmp[tmp.Length - 1] = new MotionEventRecord();
						delay_ = tmp;
					}
					delay_[delayNum_].Copy(this, evt);
					delayNum_++;
					return;
				}
				
				// start_ takes only the first event after it was cleared, last_ every one.
				if (start_.IsEmpty()) {
					start_.Copy(this, evt);
				}
				last_.Copy(this, evt);
				
				// Pinch tracking uses screen pixels with the touch offset added.
				if (multiTouchEnable_) {
					int action = evt.GetAction();
					// Cancel and outside forget both pointers and any pending distance.
					if ((action == MotionEvent.ACTION_CANCEL) || (action == MotionEvent.ACTION_OUTSIDE)) {
						pinchPointer_[0][2] = pinchPointer_[1][2] = -1;
						pinchDistance_ = 0;
					} else {
						// beforeSpan is the distance between the two tracked pointers before this
						// event, -1 if fewer than two were tracked.
						int beforeSpan = -1;
						if (pinchPointer_[0][2] != -1 && pinchPointer_[1][2] != -1) {
							int dx = pinchPointer_[1][0] - pinchPointer_[0][0];
							int dy = pinchPointer_[1][1] - pinchPointer_[0][1];
							beforeSpan = (int)JMath.Sqrt(dx * dx + dy * dy);
						}
						
						// Rebuilds the tracked pointers from this event, keeping only pointer ids
						// 0 and 1, stored by pointer index; id 0 is skipped when the action has
						// all bits of 0x0006 set and id 1 when it has all bits of 0x0106 set.
						pinchPointer_[0][2] = pinchPointer_[1][2] = -1;
						int count = evt.GetPointerCount();
						for (int i = 0; i < count; i++) {
							int id = evt.GetPointerId(i);
							if (id < 2) {
								if (id != 0
										|| (action & 0x0006) != 0x0006) {
									if (id != 1
											|| (action & 0x0106) != 0x0106) {
										pinchPointer_[i][0] = (int)evt.GetX(i);
										pinchPointer_[i][1] = (int)evt.GetY(i) + (evt.IsMousePointer() ? 0 : GetTouchOffset());
										pinchPointer_[i][2] = id;
									}
								}
							}
						}
						
						// The span is truncated to an int: pointers at (0,0) and (30,40) give 50.
						int span = -1;
						if (pinchPointer_[0][2] != -1 && pinchPointer_[1][2] != -1) {
							int dx = pinchPointer_[1][0] - pinchPointer_[0][0];
							int dy = pinchPointer_[1][1] - pinchPointer_[0][1];
							span = (int)JMath.Sqrt(dx * dx + dy * dy);
						}
						
						// The moment a second pointer appears, both positions are remembered and a
						// PINCH_START is armed.
						if (beforeSpan == -1 && span != -1) {
							pinchStartPoint_[0][0] = pinchPointer_[0][0];
							pinchStartPoint_[0][1] = pinchPointer_[0][1];
							pinchStartPoint_[1][0] = pinchPointer_[1][0];
							pinchStartPoint_[1][1] = pinchPointer_[1][1];
							pinchStart_ = true;
						}
						
						// Span changes add up across events until DoEvent consumes them: spans 50,
						// 60, 55 give 10, then 5. It resets whenever either span is missing.
						if (beforeSpan == -1 || span == -1) {
							pinchDistance_ = 0;
						} else {
							pinchDistance_ += (span - beforeSpan);
						}
					}
				}
			}
		}
		
		object OnReceiveTrackballEvent_lock = new object();
		public void OnReceiveTrackballEvent(MotionEvent evt)
		{
			lock (OnReceiveTrackballEvent_lock) {
			}
		}
		
		/// <summary>
		/// Key input is ignored at this level; the virtual overloads leave handling to subclasses.
		/// </summary>
		public virtual void OnKeyDown(int key)
		{
		}
		public void OnKeyUp(int key) 
		{
		}
		public virtual void OnKeyDown(int keyCode, KeyEvent evt)
		{
		}
		public virtual void OnKeyUp(int keyCode, KeyEvent evt) 
		{
		}
		
		/// <summary>
		/// Returns a shared static array that the next call overwrites; copy the values to keep
		/// them.
		/// </summary>
		static int[] screenTouchToLocal_result = new int[2];
		public int[] ScreenTouchToLocal(int x, int y)
		{
			// Inverse of LocalTouchToScreen, with the touch offset added to y; with scaleRatio_
			// 200 and x_ 0, x 300 becomes local 150.
			double f = scaleRatio_ / 100.0f;
			screenTouchToLocal_result[0] = (int)((x - this.x_) / f);
			screenTouchToLocal_result[1] = (int)((y - this.y_ + GetTouchOffset()) / f);
			return screenTouchToLocal_result;
		}

		/// <summary>
		/// Also a shared array. Local x 150 at scaleRatio_ 200 and x_ 0 gives screen 300; y has the
		/// touch offset subtracted.
		/// </summary>
		static int[] localTouchToScreen_result = new int[2];
		public int[] LocalTouchToScreen(int x, int y)
		{
			double f = scaleRatio_ / 100.0f;
			localTouchToScreen_result[0] = (int)(x * f + this.x_);
			localTouchToScreen_result[1] = (int)(y * f + this.y_ - GetTouchOffset());
			return localTouchToScreen_result;
		}

		/// <summary>
		/// タッチ位置の高さオフセットを返す
		/// </summary>
		public int GetTouchOffset()
		{
			Canvas canvas = Canvas.GetInstance();
			IApplication app = IApplication.GetCurrentApp();
			// The base offset scales with screen density and the app's resolution ratio: at 320
			// dpi and ratio 100 it stays -18, at 480 dpi it becomes -27.
			int offset = (int)(touchOffset_ * UnityEngine.Screen.dpi / 320f * IApplication.GetCurrentApp().GetResolutionScaleRatio() / 100f);
			// With the app's touch offset switched off the base is 0, but the status bar
			// correction below still applies.
			if (!app.TouchOffset) {
				offset = 0;
			}
			if (!canvas.IsFullscreen() && canvas.GetStatusBarPosition() == 0) {
				// ステータスバー表示有+上部表示：オフセットをステータスバーの高さによって調整
				offset -= canvas.GetStatusBarHeight();
			}
			return offset;
		}

		/// <summary>
		/// Surface上でのタッチ(ユーザの物理タッチ、マウスの物理クリック)が常に有効か返します
		/// </summary>
		/// <remarks>
		/// このメソッドはシステムから内部的に呼び出されます。
		/// 決まった画面でのみ有効にしたかったり、暗黙的な操作になってしまい操作できるのが分かりづらい物は状態制御も検討してください。
		/// </remarks>
		public bool CanForceRegistTouch()
		{
			FormManagerBase fm = FormManagerBase.GetInstance();
			// Asks the overload about the current form; the base overload always answers false.
			return CanForceRegistTouch(fm.GetCurrentForm());
		}

		/// <summary>
		/// 指定フォームでSurface上でのタッチが常に有効か返します
		/// </summary>
		public virtual bool CanForceRegistTouch(FormBase form)
		{
			return false;
		}

		// 以下ベゼルレス対応用------------------------------------------------------------------

		/// <summary>
		/// 現在の状態がベゼルレスか
		/// </summary>
		/// <returns></returns>
		public bool IsBezelless()
		{
			// Only a surface whose bottom edge reaches the canvas's GetHeight2 is treated as
			// bezelless.
			if (BririlinPlugin.IsBezelless() && Canvas.GetInstance().GetHeight2() <= y_ + height_)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 現在のセンサー状態
		/// </summary>
		/// <returns></returns>
		public Alignment GetSensorHousing()
		{
			// Reports no sensor housing unless IsBezelless.
			if (!IsBezelless())
			{
				return Alignment.None;
			}
			return BririlinPlugin.GetSensorHousing();
		}

		/// <summary>
		/// 非表示部除外後のUI配置用のセーフエリアマージンを取得
		/// </summary>
		public Padding GetBezellessSafeArea()
		{
			// Margins come from the plugin's safe area rectangle, scaled by 3 * 100 / scaleRatio_;
			// left and right only on the sensor's side, after subtracting 14 and flooring at 0.
			// rect[0] 30 at scale 300 gives a left margin of 16. A bottom margin is added only
			// when the screen is wider than tall.
			if (!IsBezelless()) { return new Padding(); }
			Padding margin = new Padding();
			Alignment sensor = GetSensorHousing();
			int[] rect = BririlinPlugin.GetSafeArea(false);
			if (sensor == Alignment.Left)
			{
				margin.Left = (int)(System.Math.Max(rect[0] - 14, 0) * 3 * 100 / GetScaleRatio());
			}
			if (sensor == Alignment.Right)
			{
				margin.Right = (int)(System.Math.Max(rect[2] - 14, 0) * 3 * 100 / GetScaleRatio());
			}
			if (UnityEngine.Screen.width > UnityEngine.Screen.height)
			{
				margin.Bottom = (int)(rect[3] * 3 * 100 / GetScaleRatio());
			}
			return margin;
		}

		/// <summary>
		/// 指定したコンポーネントのタッチダウンを予約する
		/// </summary>
		/// <param name='componentId'>タッチダウンさせるコンポーネントのid</param>
		public void TouchDown(int componentId)
		{
			// Reserves the first registered component with this id; an unknown id leaves any
			// earlier reservation in place.
			foreach(TouchComponent component in this.components_)
			{
				if (component.id == componentId) {
					this.touchDownComponent_ = component;
					break;
				}
			}
		}

		/// <summary>
		/// 予約されたタッチダウンを処理する
		/// </summary>
		internal void ProcessTouchDown()
		{
			// Queues CHECKIN and PRESS as if the component had been touched down, at the latest
			// local position or 0,0 when no event arrived; the reservation is used once.
			if (this.touchDownComponent_ != null) {
				int x = 0;
				int y = 0;
				if (!last_.IsEmpty()) {
					double f = scaleRatio_ / 100.0f;
					x = (int)((last_.x - x_) / f);
					y = (int)((last_.y - y_) / f);
				}
				
				taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_CHECKIN, touchDownComponent_));
				taskBuffer_.Add(CreateTouchEvent(TouchEvent.TOUCHEVENT_PRESS, touchDownComponent_));
				
				// TouchDownは空タッチ中状態にさせないために使用するので、
				// LastメソッドでなくStartのみ登録する（LastにはDOEVENTでなければ入らない仕様）
				this.touchDownComponentId_ = touchDownComponent_.id;
				startTouchList_.Add(CreateTouchPoint(touchDownComponent_.GetKey(), x, y, touchDownComponent_));
				
				this.touchDownComponent_ = null;
			}
		}
	}
}
