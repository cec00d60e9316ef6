/*
 * Models one floor slot of a hangar grid, whose behaviour is picked by modelId_: it holds an
 * aircraft, runs a timed lab task, or grows a harvestable tree, with per-model counters kept in
 * the param_ arrays. Update is called each frame: it advances wall-clock lab work, eases the floor
 * height toward its grid slot, and keeps the floor's clickable room objects placed. Render then
 * draws from that same state. Saving is two-phase: Deserialize reads plain values and queues
 * reference indices, and DeserializeFinal must run afterwards, once the shared airplane, parts and
 * character lists are loaded. All instances share the AppData singleton and the static result
 * arrays.
 */
using System;

using java.io;
using java.lang;
using java.util;

using game.field;
using bririlin.unity.graph;
using bririlin.unity.util;
using data;
using form;
using main;

namespace game.room {
  public class HangarFloor  {
    /// <summary>
    /// AppData singleton shared by every floor; the constructor fetches it the first time a floor
    /// is built.
    /// </summary>
    static AppData apdat_;
    
    public Hangar hangar_;
    public int modelId_;
    public int number_;
    public int xi_;
    public int yi_;
    public int x_;
    public int h_;
    public int speed_;
    /// <summary>
    /// General counters whose meaning depends on modelId_. For model 3 they are shutter opening,
    /// frame timer, frame counter and throw counter. For models 6 and 7 they are growth stage,
    /// drop-animation step, and drop position, velocity and bounce count.
    /// </summary>
    public int[] param_;
    /// <summary>
    /// Long counters. Models 6 and 7 keep the wall-clock millisecond time that growth is measured
    /// from in slot 0.
    /// </summary>
    public long[] paramL_;
    public int loop_;
    public Airplane[] planes_;
    public Parts[] parts_;
    public data.Character[] charas_;
    
    public const int STATE_NORMAL = 0;
    public const int STATE_BUILD = 1;
    /// <summary>
    /// STATE_BUILD makes Serialize write the two build times, makes Render draw the construction
    /// sprites, and stops Update before any model-specific room objects are placed.
    /// </summary>
    public int state_;
    public long buildTimeBegin_;
    public long buildTimeLength_;

    public LaboTask laboTask_;
    /// <summary>
    /// Used as the fully-open value of the model 3 shutter counter, as the number of closing frames
    /// in which the lab end animation is drawn, and as a 40-pixel offset for shutters and workers.
    /// </summary>
    public const int LABO_SHUTTER_SPEED = 40;
    /// <summary>
    /// Milliseconds for the tree growth formula in Update. Stage 0 is reached after a third of this
    /// span and stage 3 after four thirds.
    /// </summary>
    public const long GOLDTREE_TIME = 36000000L;
    public const long POINTTREE_TIME = 36000000L;

    /// <summary>
    /// Holds the plane, parts and character indices read by Deserialize, in that order, until
    /// DeserializeFinal turns them into references and clears it.
    /// </summary>
    public Vector deserializeIndices_;
    
    /// <summary>
    /// Starts a floor with empty arrays, no lab task and STATE_NORMAL. The floor's kind is only set
    /// by Init or Deserialize.
    /// </summary>
    public HangarFloor(Hangar hangar) {
      if (apdat_ == null) {
        apdat_ = AppData.GetInstance();
      }
      hangar_ = hangar;
      state_ = STATE_NORMAL;
      speed_ = 0;
      param_ = new int[0];
      paramL_ = new long[0];
      planes_ = new Airplane[0];
      parts_ = new Parts[0];
      charas_ = new data.Character[0];
      laboTask_ = null;
    }
    
    /// <summary>
    /// Resets counters and sizes the arrays modelId_ needs. Model 1 gets one plane slot. Models 2
    /// and 3 get a plane slot, a parts slot, a fresh LaboTask and ten params. Models 6 and 7 get
    /// ten params and a growth timestamp. For other models, planes_, parts_ and charas_ keep
    /// whatever they held before.
    /// </summary>
    public void Init(int modelId) {
      this.modelId_ = modelId;
      this.number_ = 0;
      this.speed_ = 0;
      this.param_ = new int[0];
      this.paramL_ = new long[0];
      this.loop_ = 0;
      this.state_ = STATE_NORMAL;
      this.laboTask_ = null;
      if (modelId_ == 1) {
        planes_ = new Airplane[1];
      } else if (modelId_ == 2) {
        planes_ = new Airplane[1];
        parts_ = new Parts[1];
        laboTask_ = new LaboTask();
        param_ = new int[10];
      } else if (modelId_ == 3) {
        planes_ = new Airplane[1];
        parts_ = new Parts[1];
        laboTask_ = new LaboTask();
        param_ = new int[10];
      } else if (modelId_ == 6 || modelId_ == 7) {
        param_ = new int[10];
        paramL_ = new long[1];
        // 前回収集時間・のこり時間
        paramL_[0] = AppData.GetTimeMillis();
        // フラグ
        param_[0] = -1;
      }
    }
    
    /// <summary>
    /// Writes, in this fixed order: eight ints, the two build longs only when state_ is
    /// STATE_BUILD, then the param_ and paramL_ arrays, each prefixed with its length. Deserialize
    /// must read them back in the same sequence.
    /// </summary>
    public void Serialize(OutputStream os) {
      StreamUtil.WriteInt(os, modelId_);
      StreamUtil.WriteInt(os, number_);
      StreamUtil.WriteInt(os, xi_);
      StreamUtil.WriteInt(os, yi_);
      StreamUtil.WriteInt(os, x_);
      StreamUtil.WriteInt(os, h_);
      StreamUtil.WriteInt(os, state_);
      StreamUtil.WriteInt(os, speed_);
      if (state_ == STATE_BUILD) {
        StreamUtil.WriteLong(os, buildTimeBegin_);
        StreamUtil.WriteLong(os, buildTimeLength_);
      }
      StreamUtil.WriteInt(os, param_.Length);
      for (int i=0 ; i<param_.Length ; i+=1) {
        StreamUtil.WriteInt(os, param_[i]);
      }
      StreamUtil.WriteInt(os, paramL_.Length);
      for (int i=0 ; i<paramL_.Length ; i+=1) {
        StreamUtil.WriteLong(os, paramL_[i]);
      }
      // Planes and parts are saved as their positions in the shared AppData lists, not as objects,
      // so those lists must be in the same order when loaded.
      StreamUtil.WriteInt(os, planes_.Length);
      for (int i=0 ; i<planes_.Length ; i+=1) {
        StreamUtil.WriteInt(os, apdat_.airplanes_.IndexOf(planes_[i]));
      }
      StreamUtil.WriteInt(os, parts_.Length);
      for (int i=0 ; i<parts_.Length ; i+=1) {
        StreamUtil.WriteInt(os, apdat_.parts_.IndexOf(parts_[i]));
      }
      StreamUtil.WriteInt(os, charas_.Length);
      for (int i=0 ; i<charas_.Length ; i+=1) {
        // Characters are saved as their id_, with -1 for an empty slot.
        StreamUtil.WriteInt(os, (charas_[i] != null ? charas_[i].id_ : -1));
      }
      // Only the lab models carry a LaboTask in the stream, which matches Deserialize reading one
      // back only for models 2 and 3.
      if (modelId_ == 2 || modelId_ == 3) {
        laboTask_.Serialize(os);
      }
    }
    
    /// <summary>
    /// Reads what Serialize wrote. It first calls Init with the saved model so per-model arrays and
    /// the LaboTask exist, and then overwrites the fields.
    /// </summary>
    public void Deserialize(InputStream stream) {
      int modelId = StreamUtil.ReadInt(stream);
      Init(modelId);
      number_ = StreamUtil.ReadInt(stream);
      xi_ = StreamUtil.ReadInt(stream);
      yi_ = StreamUtil.ReadInt(stream);
      x_ = StreamUtil.ReadInt(stream);
      h_ = StreamUtil.ReadInt(stream);
      state_ = StreamUtil.ReadInt(stream);
      speed_ = StreamUtil.ReadInt(stream);
      if (state_ == STATE_BUILD) {
        buildTimeBegin_ = StreamUtil.ReadLong(stream);
        buildTimeLength_ = StreamUtil.ReadLong(stream);
      }
      int len = StreamUtil.ReadInt(stream);
      // The array grows only if the saved array is longer. If it is shorter, the extra slots keep
      // their Init values; for models 6 and 7, for example, param_[0] keeps its -1.
      if (param_.Length < len) {
        param_ = new int[len];
      }
      for (int i=0 ; i<len ; i+=1) {
        param_[i] = StreamUtil.ReadInt(stream);
      }
      len = StreamUtil.ReadInt(stream);
      if (paramL_.Length < len) {
        paramL_ = new long[len];
      }
      for (int i=0 ; i<len ; i+=1) {
        paramL_[i] = StreamUtil.ReadLong(stream);
      }
      // References cannot be resolved yet, so each index is queued here. The arrays are left with
      // null slots of the saved length until DeserializeFinal runs.
      deserializeIndices_ = new Vector();
      len = StreamUtil.ReadInt(stream);
      planes_ = new Airplane[len];
      for (int i=0 ; i<planes_.Length ; i+=1) {
        int idx = StreamUtil.ReadInt(stream);
        deserializeIndices_.AddElement(new JInteger(idx));
      }
      len = StreamUtil.ReadInt(stream);
      parts_ = new Parts[len];
      for (int i=0 ; i<parts_.Length ; i+=1) {
        int idx = StreamUtil.ReadInt(stream);
        deserializeIndices_.AddElement(new JInteger(idx));
      }
      len = StreamUtil.ReadInt(stream);
      charas_ = new data.Character[len];
      for (int i=0 ; i<charas_.Length ; i+=1) {
        int idx = StreamUtil.ReadInt(stream);
        deserializeIndices_.AddElement(new JInteger(idx));
      }
      if (modelId_ == 2 || modelId_ == 3) {
        laboTask_ = new LaboTask();
        laboTask_.Deserialize(stream);
      }
    }

    /// <summary>
    /// Must run after Deserialize and after AppData's airplane, parts and character collections are
    /// loaded. It takes queued indices from the front in plane, parts, character order, which
    /// matches how they were queued. An index of -1 leaves the slot null.
    /// </summary>
    public void DeserializeFinal() {
      for (int i=0 ; i<planes_.Length ; i+=1) {
        int idx = ((JInteger)deserializeIndices_.FirstElement()).IntValue();
        deserializeIndices_.RemoveElementAt(0);
        if (idx != -1) {
          planes_[i] = ((Airplane)apdat_.airplanes_.ElementAt(idx));
        }
      }
      for (int i=0 ; i<parts_.Length ; i+=1) {
        int idx = ((JInteger)deserializeIndices_.FirstElement()).IntValue();
        deserializeIndices_.RemoveElementAt(0);
        if (idx != -1) {
          parts_[i] = ((Parts)apdat_.parts_.ElementAt(idx));
        }
      }
      for (int i=0 ; i<charas_.Length ; i+=1) {
        int idx = ((JInteger)deserializeIndices_.FirstElement()).IntValue();
        deserializeIndices_.RemoveElementAt(0);
        if (idx != -1) {
          // The stored value is used as a position in apdat_.characters_.
          charas_[i] = apdat_.characters_[idx];
        }
      }
      // Dropped so a second call fails instead of reusing stale indices.
      deserializeIndices_ = null;
    }
    
    /// <summary>
    /// Queues draw calls for this floor into the form's object lists rather than drawing directly.
    /// frontClips is passed through to every InsertGameObjectFront call. Screen y is ofsY minus the
    /// floor altitude h_ - 60.
    /// </summary>
    public void Render(int ofsX, int ofsY, int[] frontClips) {
      GameForm form = apdat_.frmGame_;
      int[] renderPos = GetRenderPosition();
      // Depth is derived from the current animated altitude h_, so a moving floor re-sorts as it
      // rises or falls.
      int depth = hangar_.GetAltitudeDepth(h_);
      int x = ofsX + renderPos[0];
      int y = ofsY + renderPos[1] -renderPos[2];
      int offsetX = 0;
      int offsetY = 0;
      int frame = 0;
      int objectSx = 0;

      // Model 5 cycles its sprite column through 0 to 3, changing every 2 frames: loop_ 0 and 1
      // give 0, loop_ 6 gives 3, and loop_ 8 wraps back to 0.
      if (modelId_ == 5) {
         // 前方のクレーン倉庫
        objectSx = loop_ / 2 % 4;
      }
      if (state_ == STATE_NORMAL) {
        form.InsertGameObjectFront(frontClips, 25, -1, depth, GetData().seb_, objectSx, x, y);
      } else if (state_ == STATE_BUILD) {
         // 建設中
        form.InsertGameObjectFront(frontClips, 25, -1, depth, 46, 0, x, y);
        // The grid position is packed into one int, with xi_ in the high 16 bits and yi_ in the
        // low 16, as the key for this object. Update and the model 2 header use the same packing.
        apdat_.InsertGameObject(0, 34, (xi_<<16) | yi_, depth+200, 0, 0, x - 19, y);
      }
      // Highlights the floor while its floor room object (created in Update) is the touched
      // object. The frame blinks every 10 form loops, and bx moves it to another pair of frames
      // for floors under construction or a busy model 3 lab.
      RoomObject roomObject = hangar_.SearchRoomObject(19, this);
      if (roomObject != null && apdat_.frmGame_.GetTouchObject(false) == roomObject) {
        int bx = 0;
        HangarFloor floor = ((HangarFloor)roomObject.data_.GetFloor());
        if (floor.state_ == STATE_BUILD || (floor.modelId_ == 3 && floor.laboTask_.type_ != -1)) {
          bx = 10;
        }
        form.InsertGameObjectFront(frontClips, 25, -1, depth+1, 5, bx + apdat_.frmGame_.loopCounter_/10%2, x, y);
      }
      // A floor under construction shows only its base and highlight, so none of its contents are
      // drawn.
      if (state_ == STATE_BUILD) {
        return;
      }

      // Contents use GetObjectDepth, which sits 300000 above the floor's own depth. Each vertical
      // offset is added to it scaled by 200, as everywhere else in this file.
      int altDepth = GetObjectDepth();
      if (modelId_ == 1) {
        if (planes_[0] != null) {
          // A plane currently held by a workshop is not drawn here. Shutter sprites are drawn
          // instead, 40 pixels either side at one height and 35 pixels either side higher up.
          HangarFloor workshop = planes_[0].GetWorkshop();
          if (workshop == null) {
            // 機体描画
            RenderAirplane(planes_[0], ofsX, ofsY, altDepth);
          } else {
            // 作業場
            offsetX = 0;
            offsetY = -8;
            form.InsertGameObjectFront(frontClips, 25, -1, altDepth + offsetY*200, 4, 0, x-LABO_SHUTTER_SPEED, y + offsetY);
            form.InsertGameObjectFront(frontClips, 25, -1, altDepth + offsetY*200, 4, 0, x+LABO_SHUTTER_SPEED, y + offsetY);
            offsetY = -28;
            form.InsertGameObjectFront(frontClips, 25, -1, altDepth + offsetY*200, 4, 1, x-35, y + offsetY);
            form.InsertGameObjectFront(frontClips, 25, -1, altDepth + offsetY*200, 4, 1, x+35, y + offsetY);
          }
        }
      } else if (modelId_ == 2) {
        LaboTask labo = laboTask_;
        // Looks up the worker room object that Update registers for model 2. Its position comes
        // from GetWorkerPosition, so the worker sprites follow the task type.
        RoomObject roomObject2 = hangar_.SearchRoomObject(6, this);
        if (labo.type_ == -1) {
          // 作業員
          form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, 10, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
        } else {
          // The task target is either a plane, drawn with RenderAirplane, or a parts item, drawn
          // as an icon stack above the floor.
          Airplane plane = labo.target_.GetPlane();
          Parts parts = labo.target_.GetParts();
          if (plane != null) {
            // 機体取り付け作業中
            RenderAirplane(plane, ofsX, ofsY, altDepth);
          } else if (parts != null) {
            offsetX = 0;
            offsetY = -10;
            int offsetY2 = 0;
            // パーツアイテム
            apdat_.InsertGameObject(0, 25, -1, altDepth + (offsetY-10) * 200 - 50, 32, 0, x + offsetX, y + offsetY - offsetY2);
            offsetY2 += 10;
            offsetY -= 4;
            int iconOfsY = 0;
            frame = loop_ % 20;
            // The icon bobs up by 1 pixel on frames 11 and 12 of each 20-frame cycle, but only
            // while tasks remain and param_[0] is 0.
            if (laboTask_.workTask_.Size() > 0) {
              if (param_[0] == 0) {
                if (frame == 11 || frame == 12) {
                  iconOfsY = 1;
                }
              }
            }
            // Arms parts are drawn by an object that receives an index into the shared list at
            // gameObjectArguments_[0]. Each parts object is added only once, so repeated frames
            // reuse the same index.
            if (parts.IsArms()) {
              int armsCount = ((FastVector)(apdat_.gameObjectArguments_[0])).IndexOf(parts);
              if (armsCount == -1) {
                ((FastVector)(apdat_.gameObjectArguments_[0])).AddElement(parts);
                armsCount = ((FastVector)(apdat_.gameObjectArguments_[0])).Size()-1;
              }
              apdat_.InsertGameObject(0, 28, armsCount, altDepth + offsetY*200, 0, iconOfsY, x + offsetX, y + offsetY - offsetY2);
            } else {
              offsetY2 += iconOfsY;
              apdat_.InsertGameObject(0, 25, -1, altDepth + (offsetY*200) - 20, 34, 0, x + offsetX - 8, y + offsetY - offsetY2 - 16);
              apdat_.InsertGameObject(0, 4, -1, altDepth + (offsetY*200) - 10, 72, parts.GetIconBg(), x + offsetX - 8, y + offsetY - offsetY2 - 16);
              apdat_.InsertGameObject(0, 4, -1, altDepth + (offsetY*200), 71, parts.GetIcon(), x + offsetX - 8, y + offsetY - offsetY2 - 16);
            }
          }
          if (labo.type_ == 1) {
            // The closing animation covers the last 40 end frames. For example, with endLength_
            // 100 the finishing sprite shows from endFrame_ 60 onward, and the bubble only while
            // endFrame_ is below 90.
            if (labo.end_ && (labo.endFrame_ >= (labo.endLength_ - LABO_SHUTTER_SPEED))) {
              // 取り付け作業終了時
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, 9, labo.endFrame_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              if (labo.endFrame_ < labo.endLength_ - 10) {
                apdat_.InsertGameObject(0, 0, -1, altDepth + roomObject2.GetY()*200 + 10, 0, AppData.FUKIDASHI_KANRYOU, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH()-35);
              }
            } else {
              // 取り付け中アームアニメ
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, 12, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              // 取り付け中作業員
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200+10, 11, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
            }
            // Draws one icon per pending equip task (first element -1). Each is paired in order
            // with the next workData_ entry, and placed at the offsets that Update slides each
            // frame.
            int icon = 0;
            for (int i=0 ; i<labo.workTask_.Size() ; i++) {
              int[] iconTask = (int[])labo.workTask_.ElementAt(i);
              if (iconTask[0] != -1 && iconTask[1] == -1 && icon == 0) {
                offsetX -= 17;
              }
              if (iconTask[0] == -1) {
                DataPack dp = (DataPack)labo.workData_.ElementAt(icon);
                parts = dp.GetParts();
                form.InsertGameObjectFront(frontClips, 4, -1, altDepth + iconTask[5]*200 - 10, 72, parts.GetIconBg(), x + iconTask[4] - 8, y + iconTask[5] - iconTask[6] - 16);
                form.InsertGameObjectFront(frontClips, 4, -1, altDepth + iconTask[5]*200, 71, parts.GetIcon(), x + iconTask[4] - 8, y + iconTask[5] - iconTask[6] - 16);
                icon++;
              }
            }
          } else if (labo.type_ == 2) {
            if (labo.end_ && (labo.endFrame_ >= (labo.endLength_ - LABO_SHUTTER_SPEED))) {
              // 取り外し作業終了時
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, 9, labo.endFrame_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              if (labo.endFrame_ < labo.endLength_ - 10) {
                apdat_.InsertGameObject(0, 0, -1, altDepth + roomObject2.GetY()*200 + 10, 0, AppData.FUKIDASHI_KANRYOU, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH()-35);
              }
            } else {
              // 取り付け中アームアニメ
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, 31, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              // 取り付け中作業員
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200+10, 11, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              // エラー
              frame = loop_ % 20 - 10;
              if (0 <= frame && frame < apdat_.resHangar_.seb[33].GetMaxFrame()) {
                form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY() * 200 - 10, 33, frame, ofsX + roomObject2.GetX() - 15, ofsY + roomObject2.GetY() - roomObject2.GetH());
              }
            }
          } else if (labo.type_ == 0) {
            if (labo.end_ && (labo.endFrame_ >= (labo.endLength_ - LABO_SHUTTER_SPEED))) {
              // 取り付け作業終了時
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, 9, labo.endFrame_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              if (labo.endFrame_ < labo.endLength_ - 10) {
                apdat_.InsertGameObject(0, 0, -1, altDepth + roomObject2.GetY()*200 + 10, 0, AppData.FUKIDASHI_KANRYOU, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH()-35);
              }
            } else {
              // param_[0] is set by Update to 1 during attach steps and 0 during detach steps,
              // which selects the worker sprite, the hammer and the error overlay below.
              int workerSrc = 35;
              if (param_[0] == 1) {
                workerSrc = 31;
              }
              // 強化中作業員
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, workerSrc, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              // 強化中作業員の腕
              form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200+10, 11, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
              // ハンマー
              if (param_[0] == 0) {
                frame = loop_ % 20 - 10;
                if (0 <= frame && frame < apdat_.resHangar_.seb[36].GetMaxFrame()) {
                  form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY() * 200 - 10, 36, frame, ofsX + roomObject2.GetX() - 23, ofsY + roomObject2.GetY() - roomObject2.GetH() - 28);
                }
              }
              if (param_[0] == 1) {
                // エラー
                frame = loop_ % 20 - 10;
                if (0 <= frame && frame < apdat_.resHangar_.seb[33].GetMaxFrame()) {
                  form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY() * 200 - 10, 33, frame, ofsX + roomObject2.GetX() - 15, ofsY + roomObject2.GetY() - roomObject2.GetH());
                }
              }
            }
            // Reinforce icons come from each queued item's ItemData rather than parts icons, again
            // pairing equip tasks with workData_ in order.
            int icon = 0;
            for (int i=0 ; i<labo.workTask_.Size() ; i++) {
              int[] iconTask = (int[])labo.workTask_.ElementAt(i);
              if (iconTask[0] == -1) {
                DataPack dp = (DataPack)labo.workData_.ElementAt(icon);
                ItemData item = dp.GetItemData(true);
                form.InsertGameObjectFront(frontClips, 4, -1, altDepth + iconTask[5]*200, 9, item.icon_, x + iconTask[4] - 7, y + iconTask[5] - iconTask[6] - 14);
                icon++;
              }
            }
          }
          offsetX = 0;
          offsetY = 0;
          // Drawn for every non-idle model 2 task, 60 pixels above the floor and keyed by the
          // packed grid position.
          apdat_.InsertGameObject(0, 26, (xi_<<16) | yi_, altDepth + offsetY*200, 0, 0, x + offsetX, y + offsetY - 60);
        }
      } else if (modelId_ == 3) {
        LaboTask labo = laboTask_;
        RoomObject roomObject2 = hangar_.SearchRoomObject(7, this);
        if (roomObject2 != null) {
          // 作業員
          form.InsertGameObjectFront(frontClips, 25, -1, altDepth + roomObject2.GetY()*200, 30, loop_ / 10 % 2, ofsX + roomObject2.GetX(), ofsY + roomObject2.GetY() - roomObject2.GetH());
        }
        // param_[2] is the frame counter advanced in Update; it cycles the base sprites through 4
        // frames. The extra layers appear only while the throw counter param_[3] is running.
        frame = param_[2];
        form.InsertGameObjectFront(frontClips, 25, -1, depth + 10, 17, frame % 4, x, y);
        form.InsertGameObjectFront(frontClips, 25, -1, depth + 10, 18, frame % 4, x, y);
        if (param_[3] > 0) {
          form.InsertGameObjectFront(frontClips, 25, -1, depth + 10, 19, param_[3] / 2 % 4, x, y);
          form.InsertGameObjectFront(frontClips, 25, -1, depth + 10, 20, param_[3] / 2 % 4, x, y);
        }
        form.InsertGameObjectFront(frontClips, 25, -1, depth + 10, 21, frame % 4, x, y);
        if (param_[3] > 0) {
          // The throw counter gives an 8-step cycle changing every 2 updates. Steps 1 to 4 show
          // frames 0 to 3, so for example param_[3] 5 gives step 2 and frame 1.
          frame = param_[3] / 2 % 8;
          if (1 <= frame && frame <= 4) {
            form.InsertGameObjectFront(frontClips, 25, -1, altDepth - 15 * 200, 28, frame - 1, x, y);
          }
        }
        // param_[0], the shutter opening from 0 to 40, is passed as the frame so the shutter
        // sprite follows how far it has opened.
        apdat_.InsertGameObject(0, 27, number_, altDepth, 29, param_[0], x, y);
      }
    }
    
    /// <summary>
    /// Shared result buffer. Every call overwrites it for all floors, so read the values before
    /// calling again.
    /// </summary>
    static int[] getRenderPosition_result = new int[3];
    /// <summary>
    /// Returns x, y and altitude. y is always 0 and the altitude is h_ - 60, so h_ 60 puts the
    /// floor at altitude 0.
    /// </summary>
    public int[] GetRenderPosition() {
      int[] result = getRenderPosition_result;
      result[0] = x_;
      result[1] = 0;
      result[2] = -60 + h_;
      return result;
    }
    
    /// <summary>
    /// Called once per frame. It advances lab work from wall-clock time, eases the height, then
    /// creates or moves the room objects this floor owns. Floors under construction stop after the
    /// floor button is placed.
    /// </summary>
    public void Update() {
      loop_+=1;
      Viewport viewport = apdat_.frmGame_.GetViewport(1);

      if (state_ != STATE_BUILD) {
        if (modelId_ == 1) {
          // Fills each empty plane slot with the first airplane that has no hangar, and claims it
          // by setting its hangar_. A plane taken this way is skipped by every later search.
          for (int i=0 ; i<planes_.Length ; i+=1) {
            if (planes_[i] == null) {
              for (int j=0 ; j<apdat_.airplanes_.Size() ; j+=1) {
                Airplane airplane = (Airplane)apdat_.airplanes_.ElementAt(j);
                if (airplane.hangar_ == null) {
                  planes_[i] = airplane;
                  airplane.hangar_ = this;
                  break;
                }
              }
            }
          }
        } else if (modelId_ == 2 || modelId_ == 3) {
          // Work time is measured in real milliseconds since lastTime_, so a task keeps
          // progressing across pauses. workTime_ is the budget that pending steps spend below.
          if (laboTask_.type_ != -1) {
            long time = AppData.GetTimeMillis() - laboTask_.lastTime_;
            laboTask_.passageTime_ += time;
            laboTask_.workTime_ += time;
            laboTask_.lastTime_ = AppData.GetTimeMillis();
          }
          int[] renderPos = GetRenderPosition();
          if (laboTask_.type_ == 2) {
            // 機体取り付け作業
            Airplane target = laboTask_.target_.GetPlane();
            // Once end_ is set, endFrame_ counts up each frame. The first time it reaches
            // endLength_, the event runs and the result form is pushed. On the next frame the
            // counter is still past the end, so Stop is called.
            if (laboTask_.end_) {
              if ((++laboTask_.endFrame_) >= laboTask_.endLength_) {
                if (!laboTask_.endEvent_) {
                  laboTask_.endEvent_ = true;
                  try {
                    apdat_.ExecEvent(188, target.GetName());
                  } catch (Exception ex) {}
                  int[] task0 = (int[])laboTask_.workTask_.FirstElement();
                  SubForm subForm = new SubForm(68);
                  subForm.floor_ = this;
                  // This branch treats the first task as the whole job and never removes it. Its
                  // eighth element is handed to the result form.
                  subForm.value1_ = task0[7];
                  apdat_.Push(subForm);
                } else {
                  laboTask_.Stop();
                }
              }
            } else {
              int[] task0 = (int[])laboTask_.workTask_.FirstElement();
              // Leftover time converts to end frames at 20 per second with integer seconds. For
              // example, 2500 ms left gives 2 × 20 = 40, so a returning player sees the closing
              // animation already advanced.
              if (task0[2] <= laboTask_.workTime_) {
                laboTask_.workTime_ -= task0[2];
                laboTask_.end_ = true;
                laboTask_.endFrame_ = AppData.ClampMin((int)(laboTask_.workTime_ / 1000L * 20L), 0);
              }
            }
          } else if (laboTask_.type_ == 1) {
            // 機体取り外し作業
            Airplane target = laboTask_.target_.GetPlane();
            if (laboTask_.end_) {
              if ((++laboTask_.endFrame_) >= laboTask_.endLength_) {
                if (!laboTask_.endEvent_) {
                  laboTask_.endEvent_ = true;
                  try {
                    apdat_.ExecEvent(181, target.GetName());
                  } catch (Exception ex) {}
                  SubForm subForm = new SubForm(62);
                  subForm.floor_ = this;
                  apdat_.Push(subForm);
                } else {
                  laboTask_.Stop();
                }
              }
            } else {
              // Runs as many queued steps as workTime_ can pay for, each costing task0[2]
              // milliseconds, and carries the remainder over. A step sets the bob flag in element
              // 6 before its cost is checked, so the waiting icon animates too.
              while (laboTask_.workTask_.Size() > 0) {
                int[] task0 = (int[])laboTask_.workTask_.FirstElement();
                if (task0[0] == -1) {
                  // 作業員
                  int frame = loop_ % 20;
                  if (frame == 11 || frame == 12) {
                    task0[6] = 1;
                  } else {
                    task0[6] = 0;
                  }
                }
                if (task0[2] > laboTask_.workTime_) {
                  break;
                }
                laboTask_.workTime_ -= task0[2];
                laboTask_.workTask_.RemoveElementAt(0);
                int[] workerOfs = GetWorkerPosition();
                int altDepth = GetObjectDepth();
                // A step with first element -1 equips the next workData_ parts into slot task0[1].
                // A second element of -1 unequips slot task0[0]. Anything else swaps the two slots
                // directly.
                if (task0[0] == -1) {
                  // 部品を装着する
                  DataPack dp = (DataPack)laboTask_.workData_.FirstElement();
                  laboTask_.workData_.RemoveElementAt(0);
                  target.Equip(dp.GetParts(), 0, task0[1]);
                  apdat_.AddEffectInsertIcon(viewport, 1000 + dp.GetParts().modelId_, renderPos[0] + task0[4], renderPos[1] + task0[5], renderPos[2] + task0[6], (altDepth + (renderPos[1] + task0[5]) * 200), 0);
                } else if (task0[1] == -1) {
                  // 部品を取り外す
                  Parts removeParts = target.parts_[0][task0[0]];
                  target.Equip(null, 0, task0[0]);
                  if (removeParts != null) {
                	  apdat_.AddEffectRemoveIcon(viewport, 1000 + removeParts.modelId_, workerOfs[0] - 12, workerOfs[1] - 1, workerOfs[2] + 20, (altDepth + (workerOfs[1] - 1) * 200), 0, this);
                  }
                } else {
                  // 部品を入れ替える
                  Parts swap = target.parts_[0][task0[0]];
                  target.parts_[0][task0[0]] = target.parts_[0][task0[1]];
                  target.parts_[0][task0[1]] = swap;
                }
              }
              if (laboTask_.workTask_.Size() == 0) {
                laboTask_.end_ = true;
                laboTask_.endFrame_ = AppData.ClampMin((int)(laboTask_.workTime_ / 1000L * 20L), 0);
              }
            }
            // Slides pending equip icons toward a column spaced 17 pixels apart. If the first
            // equip task is not at the head of the queue, every icon is moved down one position.
            // Each frame adds half the gap to element 4, raised to at least 1.
            int tu = 0;
            for (int i=0 ; i<laboTask_.workTask_.Size() ; i++) {
              int[] tpos = (int[])laboTask_.workTask_.ElementAt(i);
              if (tpos[0] == -1) {
                if (tu == 0 && i != 0) {
                  tu += 1;
                }
                int top = tu * -17;
                int tofs = top - tpos[4];
                if (tofs != 0) {
                  tpos[4] += AppData.ClampMin(tofs/2, 1);
                }
                tu += 1;
              }
            }
          } else if (laboTask_.type_ == 0) {
            // 機体強化作業
            Parts target = laboTask_.target_.GetParts();
            // Slot states are read before the step changes them, so a detach can still see the
            // item it removes.
            Parts.ReinforceSlot[] slots = target.reinforceSlot_;
            if (laboTask_.end_) {
              if ((++laboTask_.endFrame_) >= laboTask_.endLength_) {
                if (!laboTask_.endEvent_) {
                  laboTask_.endEvent_ = true;
                  string partsName = target.GetName();
                  try {
                    apdat_.ExecEvent(182, partsName);
                  } catch (Exception ex) {}
                  SubForm subForm = new SubForm(41);
                  subForm.floor_ = this;
                  apdat_.Push(subForm);
                } else {
                  laboTask_.Stop();
                }
              }
            } else {
              while (laboTask_.workTask_.Size() > 0) {
                int[] task0 = (int[])laboTask_.workTask_.FirstElement();
                // Switching between attach (1) and detach (0) restarts loop_, so the worker
                // animation in Render begins from frame 0.
                int orig5 = param_[0];
                if (task0[0] == -1) {
                  param_[0] = 1;
                  if (orig5 != param_[0]) {
                    loop_ = 0;
                  }
                  int frame = loop_ % 20;
                  task0[6] = 0;
                  if (frame == 11 || frame == 12) {
                    task0[6] = 1;
                  }
                } else if (task0[1] == -1) {
                  param_[0] = 0;
                  if (orig5 != param_[0]) {
                    loop_ = 0;
                  }
                }
                if (task0[2] > laboTask_.workTime_) {
                  break;
                }
                laboTask_.workTime_ -= task0[2];
                laboTask_.workTask_.RemoveElementAt(0);
                int[] workerOfs = GetWorkerPosition();
                int altDepth = GetObjectDepth();
                if (task0[0] == -1) {
                  // スロットに強化素材をアタッチ
                  DataPack dp = (DataPack)laboTask_.workData_.FirstElement();
                  Item item = dp.GetItem();
                  laboTask_.workData_.RemoveElementAt(0);
                  target.SetReinforceSlot(task0[1], item);
                  apdat_.AddEffectInsertIcon(viewport, item.GetItemId(), renderPos[0] + task0[4], renderPos[1] + task0[5], renderPos[2] + task0[6], (altDepth + (renderPos[1] + task0[5]) * 200), 0);
                } else if (task0[1] == -1) {
                  // スロットの強化素材をデタッチ
                  int origItemId = (int)slots[task0[0]].itemId_;
                  int origQuality = (int)slots[task0[0]].quality_;
                  target.SetReinforceSlot(task0[0], null);
                  if (origItemId != -1) {
                    apdat_.AddEffectRemoveIcon(viewport, origItemId, renderPos[0], renderPos[1] - 15, renderPos[2] + 10, (altDepth + (workerOfs[1] - 1) * 200), 0, this);
                  }
                  // For steps whose fourth element is positive, a removed item first clears a
                  // matching queued workData_ entry whose option flag is 1, and it goes back to
                  // stock only if no such entry exists.
                  if (origItemId != -1 && task0[3] > 0) {
                    bool found = false;
                    for (int j=0 ; j<laboTask_.workData_.Size() ; j+=1) {
                      DataPack dp = (DataPack)laboTask_.workData_.ElementAt(j);
                      Item item = dp.GetItem();
                      if (item == null) {
                        continue;
                      }
                      if (item.GetItemId() == origItemId && item.GetQuality() == origQuality) {
                        if (dp.opt_ != null && dp.opt_.Length > 0 && dp.opt_[0] == 1) {
                          dp.opt_[0] = 0;
                          found = true;
                        }
                      }
                    }
                    if (!found) {
                      apdat_.AddStockItem(origItemId, origQuality, 1);
                    }
                  }
                  // After a detach, an attribute not fixed and not default survives only if some
                  // remaining slot item still gives effect 13 with that attribute. Otherwise it
                  // reverts to the default.
                  if (!target.IsFixedAttribute() && target.GetAttribute() != target.defaultAttribute_) {
                    bool found = false;
                    for (int j=0 ; j<slots.Length ; j+=1) {
                      if (slots[j].itemId_ == -1) {
                        continue;
                      }
                      Item item = (Item)apdat_.itemTable_[slots[j].itemId_][slots[j].quality_];
                      int[][] efs = target.GetReinforce(0, item, 0);
                      for (int k=0 ; k<efs.Length ; k+=1) {
                        if (efs[k][0] == 13 && efs[k][1] == target.GetAttribute()) {
                          found = true;
                        }
                      }
                    }
                    if (!found) {
                      target.attribute_ = target.defaultAttribute_;
                    }
                  }
                  if (!target.IsFixedSpecialEffect()) {
                    // Walks backwards so RemoveElementAt does not shift unvisited entries. Entries
                    // whose fourth value is 1 are kept. Others are removed unless some remaining
                    // slot item gives an effect 12 whose values match the entry's.
                    for (int j=target.specialEffects_.Size()-1 ; j>=0 ; j--) {
                      int[] se = (int[])target.specialEffects_.ElementAt(j);
                      if (se[3] == 1) {
                        continue;
                      }
                      bool found = false;
                      for (int k=0 ; k<slots.Length ; k+=1) {
                        if (slots[k].itemId_ == -1) {
                          continue;
                        }
                        Item item = (Item)apdat_.itemTable_[slots[k].itemId_][slots[k].quality_];
                        int[][] efs = target.GetReinforce(0, item, 0);
                        for (int l=0 ; l<efs.Length ; l+=1) {
                          if (efs[l][0] == 12) {
                            if (efs[l][1] == se[0] && se[2] == efs[l][2] && se[1] == efs[l][3]) {
                              found = true;
                            }
                          }
                        }
                      }
                      if (!found) {
                        target.specialEffects_.RemoveElementAt(j);
                      }
                    }
                  }
                } else {
                  // スロットを入れ替える
                  int swapItemId = (int)slots[task0[0]].itemId_;
                  int swapQuality = (int)slots[task0[0]].quality_;
                  target.SetReinforceSlot(task0[0], (slots[task0[1]].itemId_ != -1 ? apdat_.itemTable_[slots[task0[1]].itemId_][slots[task0[1]].quality_] : null));
                  target.SetReinforceSlot(task0[1], (swapItemId != -1 ? apdat_.itemTable_[swapItemId][swapQuality] : null));
                }
              }
              if (laboTask_.workTask_.Size() == 0) {
                laboTask_.end_ = true;
                laboTask_.endFrame_ = AppData.ClampMin((int)(laboTask_.workTime_ / 1000L * 20L), 0);
              }
            }
            // Same icon sliding as in the unequip branch, with a 15-pixel spacing.
            int ireduce = 0;
            for (int i=0 ; i<laboTask_.workTask_.Size() ; i++) {
              int[] ipos = (int[])laboTask_.workTask_.ElementAt(i);
              if (ipos[0] == -1) {
                if (ireduce == 0 && i != 0) {
                  ireduce += 1;
                }
                int iup = ireduce * -15;
                int iofs = iup - ipos[4];
                if (iofs != 0) {
                  ipos[4] += AppData.ClampMin(iofs/2, 1);
                }
                ireduce += 1;
              }
            }
          } else if (laboTask_.type_ == 3) {
            // 製造
            if (laboTask_.end_) {
              if ((++laboTask_.endFrame_) >= laboTask_.endLength_) {
                if (!laboTask_.endEvent_) {
                  laboTask_.endEvent_ = true;
                  try {
                    apdat_.ExecEvent(199);
                  } catch (Exception ex) {}
                  SubForm subForm = new SubForm(77);
                  subForm.floor_ = this;
                  apdat_.Push(subForm);
                } else {
                  laboTask_.Stop();
                }
              }
            } else {
              // Manufacture steps remove a task and its workData_ entry together, so both queues
              // stay the same length.
              while (laboTask_.workTask_.Size() > 0) {
                int[] task0 = (int[])laboTask_.workTask_.FirstElement();
                if (task0[2] > laboTask_.workTime_) {
                  break;
                }
                laboTask_.workTime_ -= task0[2];
                laboTask_.workTask_.RemoveElementAt(0);
                laboTask_.workData_.RemoveElementAt(0);
              }
              if (laboTask_.workTask_.Size() == 0) {
                laboTask_.end_ = true;
                laboTask_.endFrame_ = AppData.ClampMin((int)(laboTask_.workTime_ / 1000L * 20L), 0);
              }
            }
          } else if (laboTask_.type_ == 4) {
            // 研究開発
            if (laboTask_.end_) {
              if ((++laboTask_.endFrame_) >= laboTask_.endLength_) {
                if (!laboTask_.endEvent_) {
                  laboTask_.endEvent_ = true;
                  TechnologyData technologyData = laboTask_.target_.GetTechnology();
                  try {
                    // The event text is the technology name and its next level joined by a tab. No
                    // form is pushed for this task type.
                    apdat_.ExecEvent(205, technologyData.name_ + "\t" + (technologyData.level_ + 1), 
                    	                                              new int[]{technologyData.id_});
                  } catch (Exception ex) {}
                } else {
                  laboTask_.Stop();
                }
              }
            } else {
              while (laboTask_.workTask_.Size() > 0) {
                int[] task0 = (int[])laboTask_.workTask_.FirstElement();
                if (task0[2] > laboTask_.workTime_) {
                  break;
                }
                laboTask_.workTime_ -= task0[2];
                laboTask_.workTask_.RemoveElementAt(0);
              }
              if (laboTask_.workTask_.Size() == 0) {
                laboTask_.end_ = true;
                laboTask_.endFrame_ = AppData.ClampMin((int)(laboTask_.workTime_ / 1000L * 20L), 0);
              }
            }
          }
          // The model 3 shutter opens by 1 per frame while a task runs and closes by 1 when idle,
          // held between 0 and 40.
          if (modelId_ == 3) {
            if (laboTask_.type_ == -1) {
              param_[0] = AppData.ClampMin(param_[0] - 1, 0);
            } else {
              param_[0] = AppData.ClampMax(param_[0] + 1, LABO_SHUTTER_SPEED);
            }
            if (param_[0] >= LABO_SHUTTER_SPEED) {
              param_[3] += 1;
              // Throws happen on steps 2 and 6 of every 16. The icon roll picks 23 for r under 30,
              // 24 under 50, 25 under 70, 26 under 90 and 27 otherwise. Step 2 throws right at 3.5
              // to 4.9 and step 6 throws left.
              int p = param_[3] % 16;
              if (p == 2 || p == 6) {
                int r = Util.Random(100);
                int icon = 0;
                if (r < 30) {
                  icon = 23;
                } else if (r < 50) {
                  icon = 24;
                } else if (r < 70) {
                  icon = 25;
                } else if (r < 90) {
                  icon = 26;
                } else {
                  icon = 27;
                }
                int offsetX = 0;
                int offsetY = -10;
                int offsetH = 20;
                float speedX = 0;
                float speedH = 9;
                if (p == 2) {
                  speedX = 3.5f + (Util.Random(15) / 10f);
                } else {
                  speedX = -3.5f - (Util.Random(15) / 10f);
                }
                speedH = speedH + ((Util.Random(25) - 10) / 10f);
                apdat_.AddEffectLaboThrow(viewport, icon, renderPos[0] + offsetX, renderPos[1] + offsetY, renderPos[2] + offsetH,
                                          GetObjectDepth() + offsetY * 200, speedX, 0, speedH, this);
              }
            } else {
              // After the shutter starts closing, the throw counter runs on until it reaches the
              // start of a 4-frame cycle, then resets to 0. For example 5 goes to 6, 7, then 8,
              // where 8 / 2 % 4 is 0.
              if (param_[3] > 0) {
                param_[3] += 1;
                if (param_[3] / 2 % 4 == 0) {
                  param_[3] = 0;
                }
              }
            }
            // The frame counter param_[2] advances every 4 frames normally and every 2 once the
            // shutter is fully open.
            int loopt = 4;
            if (param_[0] >= LABO_SHUTTER_SPEED) {
              loopt = 2;
            }
            param_[1] += 1;
            if (param_[1] >= loopt) {
              param_[2] += 1;
              param_[1] = 0;
            }
          }
        }
      }
      
      // The floor eases toward its grid height. Speed grows by 2 per frame up to 20, capped at a
      // third of the remaining gap but at least 1, so it never overshoots. For example, with a gap
      // of 30 and speed 10 it moves 10, and with a gap of 1 it moves 1.
      int[] pos = hangar_.GetFloorPosition(xi_, yi_);
      if (pos[1] == h_) {
        speed_ = 0;
      } else {
        int dif = pos[1] - h_;
        int movev = JMath.Abs(dif);
        speed_ = AppData.ClampMax(speed_ + 2, 20);
        speed_ = AppData.ClampMax(speed_, AppData.ClampMin(movev/3, 1));
        if (dif < 0) {
          h_ -= speed_;
        } else {
          h_ += speed_;
        }
      }
      
      int x = x_;
      int y = 0;
      int h = -60 + h_;
      
      // Each floor owns one floor room object. Its hit rectangle is set only on creation, and its
      // position is refreshed every frame to follow the easing height.
      RoomObject floorButton = hangar_.SearchRoomObject(19, this);
      if (floorButton == null) {
        floorButton = hangar_.AddRoomObject(RoomObject.TYPE_FLOOR, new DataPack(this), 3);
        floorButton.boundRect_[0] = -90;
        floorButton.boundRect_[1] = -60;
        floorButton.boundRect_[2] = 180;
        floorButton.boundRect_[3] = 65;
      }
      floorButton.x_ = x;
      floorButton.y_ = y;
      floorButton.h_ = h;
      
      if (state_ == STATE_BUILD) {
        return;
      }
      
      if (modelId_ == 1) {
        // The plane's room object is placed 15 pixels up. RenderAirplane reads it to position the
        // fighter.
        if (planes_[0] != null && planes_[0].GetWorkshop() == null) {
          floorButton = hangar_.SearchRoomObject(1, planes_[0]);
          if (floorButton == null) {
            floorButton = hangar_.AddRoomObject(RoomObject.TYPE_PLANE, new DataPack(planes_[0]), 3);
          }
          floorButton.x_ = x;
          floorButton.y_ = y-15;
          floorButton.h_ = h;
        }
      } else if (modelId_ == 2) {
        if (laboTask_.type_ != -1) {
          Airplane plane = laboTask_.target_.GetPlane();
          if (plane != null) {
            floorButton = hangar_.SearchRoomObject(1, plane);
            if (floorButton == null) {
              floorButton = hangar_.AddRoomObject(RoomObject.TYPE_PLANE, new DataPack(plane), 3);
            }
            floorButton.x_ = x;
            floorButton.y_ = y - 15;
            floorButton.h_ = h;
          }
        }
        floorButton = hangar_.SearchRoomObject(6, this);
        if (floorButton == null) {
          floorButton = hangar_.AddRoomObject(RoomObject.TYPE_MECHANIC, new DataPack(this), 2);
        }
        // Worker room objects follow GetWorkerPosition, so their position changes with the current
        // task type.
        int[] workerOfs = GetWorkerPosition();
        floorButton.x_ = workerOfs[0];
        floorButton.y_ = workerOfs[1];
        floorButton.h_ = workerOfs[2];
      } else if (modelId_ == 3) {
        floorButton = hangar_.SearchRoomObject(7, this);
        if (floorButton == null) {
          floorButton = hangar_.AddRoomObject(RoomObject.TYPE_CHIMPAN, new DataPack(this), 2);
        }
        int[] workerOfs = GetWorkerPosition();
        floorButton.x_ = workerOfs[0];
        floorButton.y_ = workerOfs[1];
        floorButton.h_ = workerOfs[2];
      } else if (modelId_ == 4) {
        HangarFloor ticketFloor = null;
        // Scans the grid row by row for the first normal floor whose data passes Check(4). Only
        // that floor manages the type 10 room object, so duplicates of this model stay inert.
        for (int fy=0 ; fy<hangar_.floors_.Length && ticketFloor == null ; fy+=1) {
          for (int fx=0 ; fx<hangar_.floors_[fy].Length && ticketFloor == null ; fx+=1) {
            if (hangar_.floors_[fy][fx] != null && hangar_.floors_[fy][fx].state_ == STATE_NORMAL
              && hangar_.floors_[fy][fx].GetData().Check(4)) {
              ticketFloor = hangar_.floors_[fy][fx];
            }
          }
        }
        // お札が最初に設置されたフロアになるように
        if (ticketFloor == this) {
          RoomObject object0 = hangar_.SearchRoomObject(10);
          // Save flag 0 removes the object. Flag 1 creates it if missing, and then it follows the
          // floor.
          if (apdat_.save_.ints[69] == 0 && object0 != null) {
             hangar_.roomObjects_.RemoveElement(object0);
          } else if (apdat_.save_.ints[69] == 1) {
            // 指定フロアが居るなら表示
            if (object0 == null) {
              object0 = hangar_.AddRoomObject(RoomObject.TYPE_SWEEP, new DataPack(this), 0, 0, 0, 43, 0, 1);
              // 収穫するための判定ボタン
              int w = 60;
              int ofsH = LABO_SHUTTER_SPEED;
              object0.boundRect_ = new int[]{-w/2, -ofsH+5, w, ofsH};
            }
            object0.x_ = x;
            // イベントのフロア設置座標と同じにしておく
            object0.y_ = y - 4;
            object0.h_ = h;
          }
        }
      } else if (modelId_ == 6 || modelId_ == 7) {
        // Models 6 and 7 share this code and differ only in growth time, sprite, room object type
        // and reward.
        long DROPTIME = (modelId_ == 6 ? GOLDTREE_TIME : POINTTREE_TIME);
        int SRC = (modelId_ == 6 ? 42 : 45);
        int CLICK = (modelId_ == 6 ? 11 : 12);
        RoomObject roomObject;
        if (param_[1] == 0) {
          // 木は成長しました
          long passed = AppData.GetTimeMillis() - paramL_[0];
          long value0 = param_[0];
          // Stage is (elapsed × 3 / DROPTIME) - 1, held between -1 and 3. With 36000000 ms,
          // 12000000 ms elapsed gives 1 - 1 = 0, and 48000000 ms gives 3.
          param_[0] = AppData.Clamp((int)(passed * 3 / DROPTIME - 1), -1, 3);
          // 実を収穫可能になった
          if (value0 == -1 && param_[0] != -1 && !apdat_.CheckAlreadyEvent(393)) {
            try {
              if (apdat_.frmGame_.state_ == 2) {
                apdat_.ExecEvent(394, GetData().name_);
              } else {
                apdat_.ExecEvent(393, GetData().name_);
              }
            } catch (Exception ex) {}
            apdat_.eventNum_[394] = 1;
            apdat_.eventNum_[393] = 1;
          }
        } else {
          // Drop animation: param_[2] and [3] are x offset and height, [4] and [5] their per-frame
          // velocities, and [6] the bounce count. It starts at height 50 moving up at 10.
          if (param_[1] == 1) {
            // 実が落ちる演出初期化
            param_[2] = 0;
            param_[3] = 50;
            param_[4] = 0;
            param_[5] = 10;
          } else {
            // 実が落ちる演出進行
            short[] boundingRect0 = apdat_.resHangar_.seb[SRC].GetBoundingRect(param_[0]);
            float time = 1;
            if (param_[5] < 0) {
              // While falling, time is the fraction of this frame until the fruit reaches the
              // floor line (bounding top plus height). Under 1 means it lands this frame: it moves
              // to the contact point, reverses at half speed, damps x to 75% from the second
              // bounce on, and spends the rest of the frame on the new velocity.
              time = (float)(param_[3] - (boundingRect0[1] + boundingRect0[3])) / (float)-param_[5];
            }
            if (time < 1) {
              float tx1 = param_[2] + param_[4] * time;
              float th1 = param_[3] + param_[5] * time;
              param_[6] += 1;
              if (param_[6] >= 2) {
                param_[4] = param_[4] * 75 / 100;
              }
              param_[5] = -param_[5] / 2;
              param_[2] = (int)(tx1 + param_[4] * (1 - time));
              param_[3] = (int)(th1 + param_[5] * (1 - time));
            } else {
              param_[2] += param_[4];
              param_[3] += param_[5];
            }
            // Gravity of 2 per frame applies only above the floor line.
            if (param_[3] > boundingRect0[1] + boundingRect0[3]) {
              param_[5] -= 2;
            }
          }
          param_[1] += 1;
          // The drop ends when the step counter reaches 16. Step 1 initialises, steps 2 to 15
          // animate, then the reward is paid and growth restarts from now.
          if (param_[1] >= 16) {
            // 実が落ちる演出完了
            short[] boundingRect = apdat_.resHangar_.seb[SRC].GetBoundingRect(param_[0]);
            int value = 0;
            string name = string.Empty;
            if (modelId_ == 6) {
              // ミニマムレベルは1000として１枚上がるごとに100増える
              value = 1000 + (((int)apdat_.save_.ints[24]) - 1) * 100;
              if (param_[0] == 3) {
                value = value * 25 / 100;
              } else {
                value = value * Graph.Easing(50, 100, 2, param_[0]) / 100;
              }
              // 端数切り捨て
              value = value / 50 * 50;
              name = Language.LT("お金");
            } else {
              // The level step halves its growth past 3, 6, 8 and 10. For example, 12 becomes 7,
              // then 6. 20 becomes 11, then 8, and stays 8.
              int t = (int)apdat_.save_.ints[24] - 1;
              if (t > 3) {
                t = 3 + (t - 3) / 2;
              }
              if (t > 6) {
                t = 6 + (t - 6) / 2;
              }
              if (t > 8) {
                t = 8 + (t - 8) / 2;
              }
              if (t > 10) {
                t = 10 + (t - 10) / 2;
              }
              if (param_[0] == 3) {
                value = 1;
              } else {
                value = param_[0] + 1 + Graph.Easing(0, t, 2, param_[0], 30);
              }
              name = "ﾏｲﾙﾎﾟｲﾝﾄ";
            }
            try {
              // Picks one first-time event by the stage being harvested. Each fires at most once,
              // and failures are discarded.
              if (param_[0] <= 1 && !apdat_.CheckAlreadyEvent(395)) {
                apdat_.ExecEvent(395, name);
              } else if (param_[0] == 2 && !apdat_.CheckAlreadyEvent(397)) {
                apdat_.ExecEvent(397, name);
              } else if (param_[0] >= 3 && !apdat_.CheckAlreadyEvent(396)) {
                apdat_.ExecEvent(396, name);
              }
            } catch (Exception ex) {}
            param_[0] = -1;
            param_[1] = 0;
            paramL_[0] = AppData.GetTimeMillis();
            apdat_.PlaySe(6);
            roomObject = hangar_.SearchRoomObject(CLICK, this);
            if (roomObject != null) {
              apdat_.AddEffectFireworks(roomObject.GetX(), roomObject.GetY() - roomObject.GetH() + boundingRect[1] + boundingRect[3] / 2);
            }
            if (modelId_ == 6) {
              apdat_.AddMoney(value);
              if (roomObject != null) {
                apdat_.AddEffectSurplus(roomObject.GetX(), roomObject.GetY() - roomObject.GetH() + boundingRect[1] + boundingRect[3] / 2, value);
              }
            } else {
              apdat_.AddPoint(value);
              if (roomObject != null) {
                apdat_.AddEffectPoint(roomObject.GetX(), roomObject.GetY() - roomObject.GetH() + boundingRect[1] + boundingRect[3] / 2, value);
              }
            }
            // The reward and effects are applied before the fruit object is removed, because its
            // position anchors them. The early return skips placing it again this frame.
            if (roomObject != null) {
              hangar_.roomObjects_.RemoveElement(roomObject);
            }
            return;
          }
        }
        // 実描画
        roomObject = hangar_.SearchRoomObject(CLICK, this);
        // The fruit object exists only while there is fruit. During the drop it follows the
        // animated offsets. While hanging it bobs by 0 or 2 pixels every 8 frames, because the bob
        // is subtracted twice.
        if (roomObject != null && param_[0] == -1) {
          hangar_.roomObjects_.RemoveElement(roomObject);
        } else if (param_[0] != -1) {
          if (roomObject == null) {
            roomObject = hangar_.AddRoomObject(CLICK, new DataPack(this), 0, 0, 0, SRC, 0, (param_[1] == 0 ? 1 : 0));
          }
          roomObject.x_ = x;
          roomObject.y_ = y + 1;
          roomObject.h_ = -60 + h_ + 45 - (loop_ / 8 % 2);
          roomObject.frame_ = param_[0];
          if (param_[1] == 0) {
            roomObject.h_ -= loop_ / 8 % 2;
          } else {
            roomObject.x_ = x + param_[2];
            roomObject.y_ = y - 5;
            roomObject.h_ = -60 + h_ + param_[3];
            roomObject.frame_ = param_[0];
          }
        }
      }
    }
    
    /// <summary>
    /// Model 3 has a fixed name and model 0 uses the data name. Others add number_ + 1 through a
    /// two-argument language pattern, so number_ 0 shows as 1.
    /// </summary>
    public string GetName() {
      if (modelId_ == 3) {
         return Language.LT("ﾁﾝﾊﾟﾝ博士の研究室");
      }
      if (modelId_ == 0) {
        return GetData().name_;
      }
      string text = Language.LT("<0> その<1>", GetData().name_ + "\t" + (number_ + 1));
      return text;
    }
    
    /// <summary>
    /// Reuses the fighter for this airplane, or creates one and adds it to AppData so later frames
    /// find it. It is drawn only if the plane's room object exists. The depth and shadow overrides
    /// are reset in finally so other renders of the same fighter are unaffected.
    /// </summary>
    public void RenderAirplane(Airplane airplane, int ofsX, int ofsY, int depth) {
      Fighter fighter = apdat_.SearchFighter(airplane, 0);
      if (fighter == null) {
        fighter = new Fighter(0);
        fighter.Init(2, airplane, 0, null, 100, 0, 100, true, 0);
        apdat_.fighters_.AddElement(fighter);
      }
      RoomObject airRoomObj = hangar_.SearchRoomObject(1, airplane);
      if (airRoomObj != null) { 
        fighter.x_ = airRoomObj.GetX();
        fighter.y_ = airRoomObj.GetY();
        fighter.h_ = airRoomObj.GetH();
        fighter.depthOffset_ = depth;
        fighter.shadowAltitude_ = airRoomObj.GetH();
        try {
          fighter.Render(ofsX, ofsY);
        } finally {
          fighter.depthOffset_ = 0;
          fighter.shadowAltitude_ = 0;
        }
      }
    }
    
    /// <summary>
    /// Shared buffer, overwritten by each call. It depends on laboTask_, so only call it for floors
    /// that have one.
    /// </summary>
    static int[] getWorkerPosition_result = new int[3];
    /// <summary>
    /// Adds the task-type offset to the render position. For example, model 2 with x_ 100, h_ 20
    /// and task type 0 gives (120, -5, -40).
    /// </summary>
    private int[] GetWorkerPosition() {
      int[] result = getWorkerPosition_result;
      int[] renderPos = GetRenderPosition();
      int[] offsetPos = GetWorkerOffset(laboTask_.type_);
      result[0] = renderPos[0] + offsetPos[0];
      result[1] = renderPos[1] + offsetPos[1];
      result[2] = renderPos[2] + offsetPos[2];
      return result;
    }
    
    static int[] getWorkerOffset_result = new int[3];
    /// <summary>
    /// Returns offsets in a shared buffer that is reset on each call. Model 2 varies with workType:
    /// idle -1 gives (40, -5), 1 gives (12, 1), 0 gives (20, -5), and 2 gives (20, -3). Model 3
    /// always gives (40, -5), and other models give zero.
    /// </summary>
    public int[] GetWorkerOffset(int workType) {
      int[] result = getWorkerOffset_result;
      result[0] = 0;
      result[1] = 0;
      result[2] = 0;
      if (modelId_ == 2) {
        if (workType == -1) {
          result[0] += LABO_SHUTTER_SPEED;
          result[1] -= 5;
        } else if (workType == 1) {
          result[0] += 12;
          result[1] += 1;
        } else if (workType == 0) {
          result[0] += 20;
          result[1] -= 5;
        } else if (workType == 2) {
          result[0] += 20;
          result[1] -= 3;
        }
      } else if (modelId_ == 3) {
        result[0] += LABO_SHUTTER_SPEED;
        result[1] -= 5;
      }
      return result;
    }
    
    /// <summary>
    /// Places floor contents 300000 above the floor's own altitude depth.
    /// </summary>
    private int GetObjectDepth() {
      int altDepth = hangar_.GetAltitudeDepth(h_);
      return altDepth+300000;
    }
    
    /// <summary>
    /// Construction takes precedence over the model. Floors that are neither lab models nor under
    /// construction return -1.
    /// </summary>
    public int GetWorkIcon() {
      if (state_ == STATE_BUILD) {
        return 7;
      } else if (modelId_ == 2) {
        return 5;
      } else if (modelId_ == 3) {
        return 6;
      }
      return -1;
    }
    
    /// <summary>
    /// modelId_ -1 means no data. Other values index AppData's floor table directly.
    /// </summary>
    public FloorData GetData() {
      if (modelId_ == -1) {
        return null;
      }
      return apdat_.floorData_[modelId_];
    }
  }
}
