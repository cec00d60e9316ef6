/*
 * Runs tasks frame by frame. TaskController holds a chain of Task objects linked through Next;
 * each Update runs only the head, and a finished head is unlinked so the next one starts in the
 * same call. Each task's Childs list holds further chains, and all of them advance before the
 * parent's own work runs. The work itself is done by the DoTaskDelegate, which reports completion
 * through its out flag. Add places new tasks relative to pointer_, and BeginChilds/EndChilds
 * redirect it into a child chain. The tree serializes recursively, and TaskFrameChecker lets
 * DoTask split a task's frame count into timed segments.
 */
using java.io;
using bririlin.unity.secure;
using bririlin.unity.type;
using bririlin.unity.ui;
using bririlin.unity.util;
using System;
using System.Collections.Generic;

namespace bririlin.unity.task {

  //=============================================
  // TaskController.
  //=============================================
  public class TaskController : ISerializable {
    /** 実行メソッド */
    public delegate bool DoTaskDelegate(TaskController controller, Task task, out bool finish);

    private Task first_;
    /// <summary>
    /// Insertion point for Add: the task being run during DoTask, the last added task otherwise, or
    /// null so Add appends to the end.
    /// </summary>
    private Task pointer_;
    /// <summary>
    /// Insertion points saved by nested BeginChilds calls and restored by EndChilds.
    /// </summary>
    private List<Task> stack_;
    /// <summary>
    /// One-shot flag set by BeginInsert that makes the next Add become the new head.
    /// </summary>
    private bool beginInsert_;

    /// <summary>
    /// IDメソッド.
    /// このメソッドでTaskのIDが-1でないもの全てに呼び出しが走る.
    /// このメソッドでfinishがtrueになったらIDを-1にして消滅させる.
    /// </summary>
    private DoTaskDelegate DoTask;

    /// <summary>
    /// 先頭ID.
    /// </summary>
    public Id FirstId => first_ != null ? first_.Id : Id.Empty;

    /// <summary>
    /// 先頭タスク.
    /// </summary>
    public Task First => first_;

    /// <summary>
    /// タスクリストが無いかどうか.
    /// </summary>
    public bool Empty => first_ == null;

    /// <summary>
    /// 最後のタスクを取得.
    /// </summary>
    public Task Last { get {
        // Walks the top-level chain only; child chains are not considered.
        if (first_ == null) { return null; }
        var task = first_;
        while (task.Next != null) { task = task.Next; }
        return task;
      }}

    /// <summary>
    /// 初期化.
    /// </summary>
    public TaskController(DoTaskDelegate method = null) {
      DoTask = method;
    }

    public void SetDoTaskMethod(DoTaskDelegate method) {
      DoTask = method;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    public void Update() {
      if (first_ != null) {
        // タスク実行開始処理
        OnBeginTask();
        // TaskListに何かデータがあるなら
        while (first_ != null) {
          // タスクに更新処理を行わせる
          var current = first_;
          // A false result means the head is still alive, so later tasks wait for a later Update;
          // a true result unlinks it and the loop runs the new head at once.
          if (!Update(current)) {
            // 戻り値がfalseならループブレーク
            break;
          }
          // 更新後のポインタに差し替え
          if (first_ == current) {
            first_ = current.Next;
          } else {
            // If DoTask moved first_ (for example via BeginInsert and Add), the finished task is
            // no longer the head and is unlinked from its predecessor instead.
            var prev = first_;
            while (prev != null && prev.Next != current) { prev = prev.Next; }
            if (prev != null) { prev.Next = current.Next; }
          }
        }
        // タスク実行終了処理
        OnEndTask();
      }
    }

    private bool Update(Task data) {
      // Each child chain advances on its own: while its head finishes, the chain moves to Next.
      // When a chain is exhausted it is removed, and i-- with the following i++ keeps the index on
      // the chain that shifted into its place. Example: chains [A, B] where A finishes with no
      // Next leaves [B] and i stays 0, so B runs next.
      for (int i = 0; i < data.Childs.Count;) {
        while (Update(data.Childs[i])) {
          data.Childs[i] = data.Childs[i].Next;
          if (data.Childs[i] == null) {
            data.Childs.RemoveAt(i--);
            break;
          }
        }
        i++;
      }
      // A task whose Id equals -1 skips its own work but stays until its child chains are gone.
      if (data.Id != -1) {
        pointer_ = data;
        var prv = data;
        try {
          // Frame and Count start at -1, so the first run sees 0.
          data.Frame++;
          data.Count++;
          if (pointer_.Paint != null && pointer_.Paint.AutoReset) {
            pointer_.Paint.Reset();
          }
          if (DoTask != null) {
            // Resets the checker to the current Frame so segment checks inside DoTask start fresh.
            pointer_.FrameChecker.Init(pointer_);
            DoTask(this, pointer_, out bool finish);
            if (finish) {
              data.Id = Id.Empty;
            }
          } else {
            // Without a delegate every task finishes on its first run.
            data.Id = Id.Empty;
          }
        } catch (Exception e) {
          Log.Info("タスクの実行に失敗しました:" + prv + " : " + e, null);
          throw e;
        } finally {
          // Cleared so that an Add made outside a running task appends to the end.
          pointer_ = null;
        }
      }
      // Reported finished only when its own work is done and every child chain has been removed.
      return data.Id == -1 && data.Childs.Count == 0;
    }

    /// <summary>
    /// タスク実行開始処理.
    /// </summary>
    protected virtual void OnBeginTask() {}

    /// <summary>
    /// タスク実行終了処理.
    /// </summary>
    protected virtual void OnEndTask() {}

    /// <summary>
    /// タスクリストを空にする.
    /// </summary>
    public virtual void Clear() {
      first_ = null;
      pointer_ = null;
    }

    /// <summary>
    /// ポインタの後ろにタスクを挿入する
    /// </summary>
    /// <param name="add">追加するタスク.</param>
    /// <returns>追加されたタスク.</returns>
    public virtual Task Add(Task add) {
      // Example: with chain A→B and A running (pointer_ = A), Add(X) then Add(Y) gives A→X→Y→B,
      // because pointer_ moves to each added task.
      if (beginInsert_) {
        if (first_ != null) {
          add.Next = first_;
        }
        first_ = add;
        beginInsert_ = false;
      } else if (first_ == null) {
        first_ = add;
      } else if (pointer_ == null) {
        Last.Next = add;
      } else {
        add.Next = pointer_.Next;
        pointer_.Next = add;
      }
      pointer_ = add;
      return add;
    }

    /// <summary>
    /// タスクを削除.
    /// </summary>
    public void Remove(Task task) {
      // Only marks the task; it is unlinked once Update reaches it as a head and its children are
      // done.
      task.Id = Id.Empty;
    }

    /// <summary>
    /// 子供の挿入を開始.
    /// </summary>
    public void BeginChilds() {
      // Pushes the current insertion point and starts a new child chain under it, headed by an
      // empty task with Id.Empty. If the list is empty, an empty top-level task is added first.
      // pointer_ then targets the new chain, so following Adds extend it until EndChilds; an
      // EndChilds with nothing pushed is ignored.
      if (first_ == null) { Add(new Task()); }
      if (pointer_ == null) { pointer_ = first_; }
      if (stack_ == null) { stack_ = new List<Task>(); }
      stack_.Add(pointer_);
      pointer_.Childs.Add(pointer_ = new Task());
    }

    /// <summary>
    /// 子供の挿入を終了.
    /// </summary>
    public void EndChilds() {
      if (stack_ == null || stack_.Count <= 0) { return; }
      pointer_ = stack_[stack_.Count - 1];
      stack_.RemoveAt(stack_.Count - 1);
    }

    /// <summary>
    /// IDからタスクを検索.
    /// </summary>
    public Task Search(int id) {
      return Search(first_, id);
    }

    /// <summary>
    /// Depth first: the task, then its child chains, then its Next; returns the first match or
    /// null.
    /// </summary>
    private Task Search(Task task, int id) {
      while (task != null) {
        if (task.Id == id) { return task; }
        foreach (var child in task.Childs) {
          var find = Search(child, id);
          if (find != null) { return find; }
        }
        task = task.Next;
      }
      return null;
    }

    /// <summary>
    /// IDからタスクを検索.
    /// </summary>
    public Task[] SearchAll(int id) {
      var list = new List<Task>();
      SearchAll(first_, id, list);
      return list.ToArray();
    }

    private void SearchAll(Task task, int id, List<Task> list) {
      while (task != null) {
        if (task.Id == id) { list.Add(task); }
        foreach (var child in task.Childs) {
          SearchAll(child, id, list);
        }
        task = task.Next;
      }
    }

    public void Serialize(OutputStream stream) {
      // A leading flag records whether a list exists, and the head then writes its Next and child
      // chains recursively; pointer_, stack_ and beginInsert_ are not saved.
      StreamUtil.WriteBoolean(stream, first_ != null);
      if (first_ != null) { first_.Serialize(stream); }
    }

    public void Deserialize(InputStream stream) {
      // When the flag is false, first_ keeps its current value rather than being cleared.
      if (StreamUtil.ReadBoolean(stream)) {
        first_ = new Task();
        first_.Deserialize(stream);
      }
    }

    /// <summary>
    /// Counts the top-level chain only, not children.
    /// </summary>
    public int GetTotal() {
      var i = 0;
      for (var task = First; task != null; task = task.Next) {
        i++;
      }
      return i;
    }

    /// <summary>
    /// 新規に追加されたタスクをtaskListの最上位タスクとして追加します.
    /// </summary>
    public void BeginInsert() {
      beginInsert_ = true;
    }
  }

  //=============================================
  // Task.
  //=============================================
  public class Task : ISerializable {
    /// <summary>
    /// ID.
    /// </summary>
    public Id Id { get; set; }
    /// <summary>
    /// フレーム値
    /// </summary>
    public int Frame { get; set; }
    /// <summary>
    /// モーションの完了数のカウント.
    /// </summary>
    public int Count { get; internal set; }
    /// <summary>
    /// 汎用INT値
    /// </summary>
    public XInt[] I {
      get; set;
    }
    /// <summary>
    /// 汎用INT値
    /// </summary>
    public int this[int index]
    {
      get { return I[index]; }
      set { I[index] = value; }
    }
    /// <summary>
    /// 汎用INT値の長さを取得します
    /// </summary>
    public int Length => I.Length;
    /// <summary>
    /// 汎用LONG値
    /// </summary>
    public XLong[] L {
      get; set;
    }
    /// <summary>
    /// 汎用FLOAT値
    /// </summary>
    public float[] F {
      get; set;
    }
    /// <summary>
    /// 汎用文字列
    /// </summary>
    public string[] S {
      get; set;
    }
    /// <summary>
    /// 汎用オプション.
    /// </summary>
    public object Opt {
      get; set;
    }
    /// <summary>
    /// 次のタスク
    /// </summary>
    public Task Next {
      get; set;
    }
    /// <summary>
    /// 子タスク
    /// </summary>
    public List<Task> Childs {
      get; set;
    }
    /// <summary>
    /// 描画情報
    /// </summary>
    public PaintInfo Paint {
      get; set;
    }

    // frame check workers
    private TaskFrameChecker frameChecker_ = new TaskFrameChecker();
    public TaskFrameChecker FrameChecker => frameChecker_;

    /// <summary>
    /// serialize用コンストラクタ
    /// </summary>
    internal Task() {
      Id = Id.Empty;
      Childs = new List<Task>();
      Frame = -1;
      Count = -1;
    }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public Task(Id id, params int[] param) {
      Id = id;
      I = XInt.ToArray(param);
      Childs = new List<Task>();
      Frame = -1;
      Count = -1;
    }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public Task(Id id, int[] ints, long[] longs, float[] floats, string[] strs, object option = null) {
      Id = id;
      if (ints != null) { this.I = XInt.ToArray(ints); }
      if (longs != null) { this.L = XLong.ToArray(longs); }
      if (strs != null) { this.S = strs; }
      this.F = floats;
      this.Opt = option;
      Childs = new List<Task>();
      Frame = -1;
      Count = -1;
    }

    public void Serialize(OutputStream stream) {
      StreamUtil.WriteObject(stream, Id);
      StreamUtil.WriteInt(stream, Frame);
      StreamUtil.WriteInt(stream, Count);
      StreamUtil.WriteArray(stream, I, 4);
      StreamUtil.WriteArray(stream, L, 4);
      StreamUtil.WriteArray(stream, F, 4);
      StreamUtil.WriteArray(stream, S, 4);
      // Only an ISerializable Opt is written, with its type's full name stored as a TextTable
      // index; any other Opt reads back as null.
      if (Opt != null && Opt is ISerializable) {
        StreamUtil.WriteBoolean(stream, true);
        var index = TextTable.Regist(Opt.GetType().FullName);
        StreamUtil.WriteInt(stream, index);
        StreamUtil.WriteObject(stream, (ISerializable)Opt);
      } else {
        StreamUtil.WriteBoolean(stream, false);
      }
      // Field order must match Deserialize exactly; Next and the children recurse, so a long chain
      // means deep recursion.
      StreamUtil.WriteBoolean(stream, Next != null);
      if (Next != null) {
        Next.Serialize(stream);
      }
      StreamUtil.WriteInt(stream, Childs.Count);
      for (var i = 0; i < Childs.Count; i++) {
        Childs[i].Serialize(stream);
      }
      StreamUtil.WriteBoolean(stream, Paint != null);
      if (Paint != null) {
        Paint.Serialize(stream);
      }
    }

    public void Deserialize(InputStream stream) {
      Id = StreamUtil.ReadObject<Id>(stream);
      Frame = StreamUtil.ReadInt(stream);
      Count = StreamUtil.ReadInt(stream);
      this.I = StreamUtil.ReadArray<XInt[]>(stream, 4);
      this.L = StreamUtil.ReadArray<XLong[]>(stream, 4);
      this.F = StreamUtil.ReadArray<float[]>(stream, 4);
      this.S = StreamUtil.ReadArray<string[]>(stream, 4);
      if (StreamUtil.ReadBoolean(stream)) {
        var type = TextTable.Get(StreamUtil.ReadInt(stream));
        // The stored type name is resolved with Type.GetType to rebuild Opt.
        Opt = StreamUtil.ReadObject(stream, Type.GetType(type));
      } else {
        Opt = null;
      }
      Next = null;
      if (StreamUtil.ReadBoolean(stream)) {
        Next = new Task();
        Next.Deserialize(stream);
      }
      Childs = new List<Task>();
      var count = StreamUtil.ReadInt(stream);
      for (var i = 0; i < count; i++) {
        var child = new Task();
        child.Deserialize(stream);
        Childs.Add(child);
      }
      Paint = null;
      if (StreamUtil.ReadBoolean(stream)) {
        // The autoReset argument is replaced by the value read from the stream.
        Paint = new PaintInfo(true);
        Paint.Deserialize(stream);
      }
    }

    public override string ToString() {
      return "[ID=" + Id + "] ";
    }

    /// <summary>
    /// 拡張情報
    /// </summary>
    public class PaintInfo : ISerializable {

      /// <summary>
      /// 位置
      /// </summary>
      public PointF Pos {
        get; set;
      }
      /// <summary>
      /// 背景SMF番号.
      /// </summary>
      public int Seb {
        get; set;
      }
      /// <summary>
      /// フレーム数
      /// </summary>
      public int Frame {
        get; set;
      }
      /// <summary>
      /// 方向
      /// </summary>
      public int Dir {
        get; set;
      }
      /// <summary>
      /// 状態
      /// </summary>
      public int State {
        get; set;
      }
      /// <summary>
      /// 攻撃などで使われるパラメーター
      /// </summary>
      public int[] Args {
        get; set;
      }
      /// <summary>
      /// フレーム完了後に情報をリセットするかどうか.
      /// </summary>
      public bool AutoReset {
        get; set;
      }

      /// <summary>
      /// serializer用constructor
      /// </summary>
      public PaintInfo(bool autoReset = true) {
        // Reset runs first, so Seb, Frame, State and Dir start at -1 and Args at null.
        Reset();
        AutoReset = autoReset;
      }

      /// <summary>
      /// 情報をリセットする
      /// </summary>
      public void Reset() {
        Pos = new PointF();
        Seb = -1;
        Frame = -1;
        State = -1;
        Dir = -1;
        Args = null;
      }

      public void SetSeb(int seb, int frame = 0) {
        Seb = seb;
        Frame = frame;
      }

      public void Serialize(OutputStream stream) {
        StreamUtil.WritePointF(stream, Pos);
        StreamUtil.WriteInt(stream, Seb);
        StreamUtil.WriteInt(stream, Frame);
        StreamUtil.WriteInt(stream, Dir);
        StreamUtil.WriteInt(stream, State);
        StreamUtil.WriteArray(stream, Args, 4);
        StreamUtil.WriteBoolean(stream, AutoReset);
      }

      public void Deserialize(InputStream stream) {
        this.Pos = StreamUtil.ReadPointF(stream);
        Seb = StreamUtil.ReadInt(stream);
        Frame = StreamUtil.ReadInt(stream);
        Dir = StreamUtil.ReadInt(stream);
        State = StreamUtil.ReadInt(stream);
        Args = StreamUtil.ReadArray<int[]>(stream, 4);
        AutoReset = StreamUtil.ReadBoolean(stream);
      }
    }
  }

  //=============================================
  // TaskFrameChecker.
  //=============================================
  public class TaskFrameChecker {
    /// <summary>
    /// Each Check or End call consumes a segment of length frames from the task's Frame. Frame
    /// reports the position within that segment, and Length the total consumed. Example: with task
    /// Frame 7, Check(5) sees 7 and returns false, then Check(5) sees 2 and returns true, leaving
    /// Length at 10.
    /// </summary>
    public int Frame {
      get; private set;
    }
    public int Length {
      get; private set;
    }
    // local use.
    private Task task_;
    private int frame_;
    internal void Init(Task task) {
      this.task_ = task;
      this.frame_ = task.Frame;
      Length = 0;
    }
    public bool Check(int length) {
      Frame = frame_;
      frame_ -= length;
      Length += length;
      // A zero-length segment is a single instant that matches only at position 0.
      if (length == 0) { return Frame == 0; }
      return 0 <= Frame && Frame < length;
    }
    /// <summary>
    /// Unlike Check, true from the segment start onward rather than only inside it.
    /// </summary>
    public bool End(int length) {
      Frame = frame_;
      frame_ -= length;
      Length += length;
      if (length == 0) { return Frame == 0; }
      return 0 <= Frame;
    }
    /// <summary>
    /// True once the task's Frame has reached the end of all segments consumed so far; task Frame
    /// 10 with segments 5 and 5 gives true.
    /// </summary>
    public bool IsFinished() {
      return Length <= task_.Frame;
    }
    /// <summary>
    /// Converts to the position within the last checked segment.
    /// </summary>
    public static implicit operator int(TaskFrameChecker obj) {
      return obj.Frame;
    }
  }
}
