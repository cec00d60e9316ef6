using java.lang;
using System;
using System.Linq;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using game.room;
using system.coin;
using game;
using game.field;
using panel;
using system.friend;
using system.friend.ui;
using java.util;
using main;
using system.billing;
using system.billing.ui;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
        private bool _update3()
        {
            if (this.type_ == TYPE_POWERUP_CHARA_PLAN)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        int usedPoint = this.value1_ - (int)this.apdat_.save_.ints[15];
                        this.apdat_.save_.ints[15] = (SecureInt)this.value1_;
                        this.apdat_.SubPoint(usedPoint);
                        SubForm execForm = new SubForm(TYPE_POWERUP_CHARA_EXEC);
                        execForm.chara_ = this.chara_;
                        execForm.qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[2] { this.list1_.Length, 10 });
                        for (int j = 0; j < this.list1_.Length; j++)
                        {
                            execForm.qlist1_[j][0] = this.list1_[j];
                        }
                        base.Push(execForm);
                        this.dialog_ = (SubForm)null;
                        return base.Pop();
                    }
                    this.dialog_ = (SubForm)null;
                }
                int selectmax = data.Character.MAIN_STATUS.Length + 1;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + selectmax) % selectmax;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + selectmax) % selectmax;
                }
                if (this.select_ < data.Character.MAIN_STATUS.Length)
                {
                    int status = data.Character.MAIN_STATUS[this.select_];
                    if (this.canvas_.CheckKeyState(bririlin.unity.ui.Canvas.KEY_LEFT) || this.canvas_.CheckKeyState(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.value2_++;
                    }
                    else
                    {
                        this.value2_ = 0;
                    }
                    int add = 1;
                    if (this.value2_ > 40)
                    {
                        add = 5;
                    }
                    if (this.value2_ > 80)
                    {
                        add = 10;
                    }
                    int oldPoint = (int)this.apdat_.save_.ints[15];
                    if (this.canvas_.CheckKeyState(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        int min = main.AppData.ClampMin(-add, -this.list1_[status]);
                        this.list1_[status] += min;
                        this.apdat_.save_.ints[15] = (SecureInt)((int)this.apdat_.save_.ints[15] - min);
                    }
                    if (this.canvas_.CheckKeyState(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        int max = main.AppData.ClampMax(add, (int)this.apdat_.save_.ints[15]);
                        this.list1_[status] += max;
                        this.apdat_.save_.ints[15] = (SecureInt)((int)this.apdat_.save_.ints[15] - max);
                    }
                    if (oldPoint != (int)this.apdat_.save_.ints[15])
                    {
                        this.formMan_.DrawAllForms();
                    }
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.select_ < data.Character.MAIN_STATUS.Length)
                    {
                        this.select_++;
                    }
                    else
                    {
                        int powerUp = 0;
                        for (int j2 = 0; j2 < this.list1_.Length; j2++)
                        {
                            powerUp += this.list1_[j2];
                        }
                        if (powerUp != 0)
                        {
                            return this.Push(MyFormBase.LT("<0>を <co=60,100,20><1></co>pt渡して\n能力アップします", "ﾏｲﾙﾎﾟｲﾝﾄ\t" + (this.value1_ - (int)this.apdat_.save_.ints[15])), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    this.apdat_.save_.ints[15] = (SecureInt)this.value1_;
                    this.apdat_.ExecEvent(242);
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_POWERUP_CHARA_EXEC)
            {
                int count = 10;
                this.frame_++;
                for (int k = 0; k < this.qlist1_.Length; k++)
                {
                    if (this.qlist1_[k][3] != 0)
                    {
                        this.qlist1_[k][3] = (this.qlist1_[k][3] + 1) % 5;
                    }
                }
                for (int ptr = 0; ptr < this.qlist1_.Length; ptr++)
                {
                    if (this.qlist1_[ptr][1] != 0)
                    {
                        this.qlist1_[ptr][1]++;
                        int cost = this.chara_.GetPowerupCost(ptr) * 100;
                        int clamp = main.AppData.ClampMax(this.qlist1_[ptr][2] / 5, cost / 5);
                        clamp = main.AppData.ClampMin(clamp, main.AppData.ClampMax(10, this.qlist1_[ptr][2]));
                        clamp = main.AppData.ClampMax(clamp, cost - (int)this.chara_.powerupGauge_[ptr]);
                        this.qlist1_[ptr][2] -= clamp;
                        this.chara_.powerupGauge_[ptr] = (short)((int)this.chara_.powerupGauge_[ptr] + clamp);
                        while ((int)this.chara_.powerupGauge_[ptr] >= cost)
                        {
                            this.chara_.powerupGauge_[ptr] = (short)((int)this.chara_.powerupGauge_[ptr] - cost);
                            this.chara_.powerupStatus_[ptr]++;
                            this.apdat_.PlaySe(6);
                            this.list1_[8]++;
                            this.qlist1_[ptr][3] = 1;
                            cost = this.chara_.GetPowerupCost(ptr) * 100;
                        }
                    }
                }
                for (int k2 = this.ary1_.Size() - 1; k2 >= 0; k2--)
                {
                    int[] block = (int[])this.ary1_.ElementAt(k2);
                    int index = block[0];
                    block[7]++;
                    block[1] = Graph.Easing(block[3], block[5], block[8], block[7], 40);
                    block[2] = Graph.Easing(block[4], block[6], block[8], block[7], -40);
                    if (block[7] >= block[8])
                    {
                        this.qlist1_[index][1] = 1;
                        this.qlist1_[index][2] = this.qlist1_[index][0] * 100;
                        this.ary1_.RemoveElementAt(k2);
                    }
                }
                if (this.mode_ == 0)
                {
                    int add2 = main.AppData.Clamp(this.list1_[1] / 3, 1, 6);
                    add2 = main.AppData.ClampMax(add2, this.list1_[1]);
                    this.list1_[1] -= add2;
                    this.list1_[2] -= add2;
                    if (add2 == 0)
                    {
                        this.frame2_++;
                        if (this.frame2_ >= 10)
                        {
                            this.mode_ = 1;
                            this.frame_ = 0;
                            this.frame2_ = 0;
                        }
                    }
                    if (this.frame_ == 15)
                    {
                        this.list1_[5] = main.AppData.FUKIDASHI_GANBARE;
                        this.list1_[6] = 0;
                    }
                }
                else if (this.mode_ == 1)
                {
                    if (this.value1_ == -1)
                    {
                        if (this.frame_ >= 15)
                        {
                            this.mode_ = 3;
                            this.frame_ = 0;
                            this.frame2_ = 0;
                        }
                    }
                    else if (this.frame_ >= 20)
                    {
                        this.chara_.auraLevel_ = this.value1_;
                        this.chara_.UseAura(1);
                        int auraLevel = this.chara_.useAuraLevel_;
                        int percent = data.Character.AURAPARAM[auraLevel][3];
                        for (int l = 0; l < this.qlist1_.Length; l++)
                        {
                            if (this.qlist1_[l][0] != 0)
                            {
                                this.qlist1_[l][0] += main.AppData.ClampMin(this.qlist1_[l][0] * percent / 100, 1);
                                this.list1_[4] += this.qlist1_[l][0];
                            }
                        }
                        this.mode_ = 2;
                        this.frame_ = 0;
                        this.frame2_ = 0;
                    }
                }
                else if (this.mode_ == 2)
                {
                    int blockgauge = this.list1_[4] - this.list1_[3];
                    if (blockgauge == 0)
                    {
                        this.frame2_++;
                        if (this.frame2_ >= 20)
                        {
                            this.mode_ = 3;
                            this.frame_ = 0;
                            this.frame2_ = 0;
                        }
                    }
                    else if (this.frame_ > 5)
                    {
                        blockgauge = main.AppData.Clamp(blockgauge / 10, 1, 5);
                        this.list1_[3] += blockgauge;
                    }
                }
                else if (this.mode_ == 3)
                {
                    if (this.frame_ == 10)
                    {
                        int blockCount = 0;
                        for (int m = 0; m < this.qlist1_.Length; m++)
                        {
                            if (this.qlist1_[m][0] != 0)
                            {
                                int startX = this.qlist2_[8][0];
                                int startY = this.qlist2_[8][1];
                                int x2 = this.qlist2_[m][0];
                                int y2 = this.qlist2_[m][1];
                                int nx2 = x2 - startX;
                                int ny2 = y2 - startY;
                                int speed2 = (int)(FastMath.Sqrt((float)(nx2 * nx2 + ny2 * ny2)) / 10f);
                                int[] block2 = new int[10]
                                {
                                m,
                                startX,
                                startY,
                                startX,
                                startY,
                                x2,
                                y2,
                                0,
                                speed2,
                                0
                                };
                                this.ary1_.AddElement(block2);
                                blockCount++;
                            }
                        }
                        this.list1_[3] = 0;
                    }
                    bool finish = true;
                    if (this.ary1_.Size() > 0 || this.frame_ < 20)
                    {
                        finish = false;
                    }
                    else
                    {
                        for (int n = 0; n < this.qlist1_.Length; n++)
                        {
                            if (this.qlist1_[n][2] != 0)
                            {
                                finish = false;
                            }
                        }
                    }
                    if (finish)
                    {
                        this.mode_ = 4;
                        this.frame_ = 0;
                        this.frame2_ = 0;
                        if (this.list1_[8] <= 0)
                        {
                            this.list1_[7] = 0;
                        }
                        else if (this.list1_[8] <= 10)
                        {
                            this.list1_[7] = 1;
                        }
                        else
                        {
                            this.list1_[7] = 2;
                        }
                        if (this.chara_.useAuraType_ == 1)
                        {
                            this.chara_.useAuraType_ = -1;
                        }
                    }
                }
                else if (this.mode_ == 4)
                {
                    count = Graph.Easing(count, 0, 5, this.frame_, 0);
                    if (this.frame_ >= 10)
                    {
                        this.mode_ = 5;
                        this.frame_ = 0;
                        this.list2_[0] = 16;
                        this.list2_[1] = 1;
                        this.list2_[2] = 0;
                        this.list2_[3] = 43;
                        this.list2_[4] = 0;
                        this.list2_[5] = 0;
                        if (this.list1_[7] == 0)
                        {
                            this.list2_[0] = 3;
                        }
                        else
                        {
                            this.list2_[0] = 16;
                        }
                    }
                }
                else if (this.mode_ == 5)
                {
                    count = 0;
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        return base.Pop();
                    }
                }
                if (this.mode_ <= 4)
                {
                    int delay = 3;
                    if (this.mode_ != 4 || this.list2_[1] % 2 != 0 || this.frame_ < 3)
                    {
                        this.list2_[2]++;
                        if (this.list2_[2] >= delay)
                        {
                            this.list2_[1] = (this.list2_[1] + 1) % 4;
                            this.list2_[2] = 0;
                        }
                    }
                    delay = 2;
                    if (this.mode_ != 4 || this.list2_[4] != 0 || this.frame_ < 3)
                    {
                        this.list2_[5]++;
                        if (this.list2_[5] >= delay)
                        {
                            this.list2_[4] = (this.list2_[4] + 1) % 2;
                            this.list2_[5] = 0;
                        }
                    }
                }
                else
                {
                    this.list2_[2]++;
                    this.list2_[1] = this.apdat_.GetBodyFrame(this.list2_[0], this.list2_[2]);
                    this.list2_[5]++;
                    this.list2_[4] = 2 + this.list2_[5] / 3 % 2;
                }
                if (this.list1_[5] != -1)
                {
                    this.list1_[6]++;
                    if (this.list1_[6] >= 20)
                    {
                        this.list1_[5] = -1;
                    }
                }
                this.list1_[0] -= count;
            }
            else if (this.type_ == TYPE_LUNCH_SELECT)
            {
                this.ScrollControl(this.list1_.Length, 5);
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.list1_[this.select_] == -1)
                    {
                        this.itemData_ = (data.ItemData)null;
                        return this.Pop(1);
                    }
                    data.ItemData itemData = this.apdat_.itemData_[this.list1_[this.select_]];
                    if (itemData != this.itemData_)
                    {
                        if (itemData.state_ == 4)
                        {
                            long leftms = itemData.lunchReadyHour_ * 60 * 60 * 1000 - (main.AppData.GetTimeMillis() - itemData.lunchReadyBegin_);
                            if (leftms < 0L)
                            {
                                leftms = 0L;
                            }
                            this.apdat_.ExecEvent(231, itemData.name_ + "\t" + main.AppData.GetTimeTextUnit(leftms));
                            return true;
                        }
                        if (this.value3_ == 0)
                        {
                            long cost = itemData.GetPrice() + this.value1_;
                            if (!this.apdat_.CheckMoney(cost))
                            {
                                return this.Push(MyFormBase.LT("お金が足りません"));
                            }
                        }
                    }
                    this.itemData_ = itemData;
                    return this.Pop(1);
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_FIGHTER_STATUS_LIST)
            {
                if (this.dialog_ != null)
                {
                    Fighter selectedFighter = this.dialog_.fighters_[this.dialog_.page_];
                    for (int k2 = 0; k2 < this.fighters_.Length; k2++)
                    {
                        if (this.fighters_[k2] == selectedFighter)
                        {
                            this.select_ = k2;
                        }
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.fighters_[this.select_] != null)
                    {
                        this.dialog_ = new SubForm(TYPE_FIGHTER_STATUS);
                        java.util.Vector fighterlist = new java.util.Vector();
                        for (int j2 = 0; j2 < this.fighters_.Length; j2++)
                        {
                            if (this.fighters_[j2] != null)
                            {
                                fighterlist.AddElement(this.fighters_[j2]);
                                if (j2 == this.select_)
                                {
                                    this.dialog_.page_ = fighterlist.Size() - 1;
                                }
                            }
                        }
                        this.dialog_.fighters_ = new Fighter[fighterlist.Size()];
                        for (int l = 0; l < fighterlist.Size(); l++)
                        {
                            this.dialog_.fighters_[l] = (Fighter)fighterlist.ElementAt(l);
                        }
                        return base.Push(this.dialog_);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_FIGHTER_STATUS)
            {
                int page2 = this.page_;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                if (page2 != this.page_ || this.unit_ == null)
                {
                    FieldUnit pulse = this.fighters_[this.page_].unit_;
                    this.fighter_ = new Fighter();
                    this.fighter_.Init(4, pulse.fighter_.airplane_, 1, pulse.fighter_.pilot_, 0, 100, 100, false, 0);
                    this.fighter_.SetShapeParts();
                    this.fighter_.SetPosition(0f, 0f, 3000f);
                    this.unit_ = new FieldUnit();
                    this.unit_.Init(pulse.type_, this.fighter_);
                    this.fighter_.speed_ = this.fighter_.ReviseMoveSpeed(16f, (float)this.fighter_.GetBattleMoveSpeedRevise());
                    this.fighter_.SetVapour(this.fighter_.airplane_.GetData().Check(4));
                    this.viewport_.Init(new FieldUnit[] { this.unit_ }, 0, 0, 100, 100, true, 0f, 0f, 3010f, 0, false, game.@field.Viewport.ViewTypes.Command);
                    this.viewport_.SetCameraFollow(this.fighter_, 0f, 0f, 10f, 1);
                    this.apdat_.ClearVapour(this.viewport_);
                    this.fighter_.MakeInitialVapour();
                    this.scrollValue_ = 0;
                    this.select_ = 0;
                }
                this.viewport_.BeginUpdate();
                this.fighter_.UpdateUpDown();
                this.fighter_.Update();
                if (this.fighter_.IsVapour())
                {
                    this.fighter_.AddVapour();
                }
                this.apdat_.UpdateVapour();
                this.apdat_.field_.BlinkStarlitSky();
                this.viewport_.EndUpdate();
                Fighter fighter = this.fighters_[this.page_];
                this.ScrollControl(fighter.enchants_.Size(), 4);
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    this.apdat_.ClearVapour(this.viewport_);
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_ADVENTURE_PLAN || this.type_ == TYPE_ARENA_PLAN)
            {
                bool decide2 = false;
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_LUNCH_SELECT)
                    {
                        if (this.dialog_.result_ != -1)
                        {
                            this.value3_ = this.dialog_.value3_;
                            this.itemData_ = this.dialog_.itemData_;
                        }
                    }
                    else if (this.dialog_.type_ == TYPE_INVENTORY_SELECT)
                    {
                        if (this.dialog_.result_ != -1)
                        {
                            int result2 = this.dialog_.result_;
                            int menuSelect2 = this.selects_[0];
                            if (result2 == -99)
                            {
                                result2 = -1;
                            }
                            if (this.adventureInventory_[menuSelect2][0] != -1 && this.adventureInventory_[menuSelect2][1] == 0)
                            {
                                this.apdat_.AddStockItem(this.adventureInventory_[menuSelect2][0], 1L);
                            }
                            this.adventureInventory_[menuSelect2][0] = result2;
                            this.adventureInventory_[menuSelect2][1] = 0;
                            if (result2 != -1)
                            {
                                if (this.apdat_.GetStockItem(result2) > 0L)
                                {
                                    this.apdat_.SubStockItem(result2, 1L);
                                }
                                else
                                {
                                    this.adventureInventory_[menuSelect2][1] = 1;
                                }
                            }
                        }
                    }
                    else if (this.dialog_.type_ == TYPE_CONSORT_SELECT)
                    {
                        if (this.dialog_.result_ != -1)
                        {
                            return this.Pop(this.dialog_.result_);
                        }
                    }
                    else if (this.dialog_.type_ == TYPE_BOARD_AIRPLANELIST)
                    {
                        if (this.dialog_.result_ != -1)
                        {
                            int menuSelect2 = this.selects_[0];
                            int oldresult = this.qlist1_[menuSelect2][1];
                            if (this.dialog_.result_ == -99)
                            {
                                this.qlist1_[menuSelect2][1] = -1;
                            }
                            else
                            {
                                this.qlist1_[menuSelect2][1] = this.dialog_.result_;
                                for (int i = 0; i < this.qlist1_.Length; i++)
                                {
                                    if (i != menuSelect2 && this.qlist1_[i][1] == this.qlist1_[menuSelect2][1])
                                    {
                                        this.qlist1_[i][1] = oldresult;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (this.dialog_.type_ == TYPE_PILOT_SELECT)
                    {
                        if (this.dialog_.result_ != -1)
                        {
                            int menuSelect2 = this.selects_[0];
                            this.qlist1_[menuSelect2][0] = ((this.dialog_.result_ != -99) ? this.dialog_.result_ : -1);
                        }
                    }
                    else if (this.dialog_.type_ == TYPE_DIALOG)
                    {
                        if (this.dialog_.dialogId_ == DLGID_DEPATURE)
                        {
                            if (this.dialog_.result_ == 0)
                            {
                                decide2 = true;
                            }
                        }
                        else if (this.dialog_.dialogId_ == DLGID_REPAIR)
                        {
                            if (this.dialog_.result_ == 0)
                            {
                                int cost = 0;
                                for (int j3 = 0; j3 < this.qlist1_.Length; j3++)
                                {
                                    Airplane airplane = (this.qlist1_[j3][1] != -1) ? ((Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[j3][1])) : ((Airplane)null);
                                    if (airplane != null && airplane.durability_ < airplane.GetDurabilityMax(true))
                                    {
                                        cost += airplane.GetRepairCost();
                                        airplane.durability_ = airplane.GetDurabilityMax(true);
                                    }
                                }
                                this.apdat_.SubPoint(cost);
                                this.apdat_.ExecEvent(617);
                            }
                        }
                        else if (this.dialog_.result_ != -1)
                        {
                            int result3 = this.dialog_.result_;
                            this.dialog_ = new SubForm(TYPE_LUNCH_SELECT);
                            this.dialog_.itemData_ = this.itemData_;
                            this.dialog_.value1_ = ((this.stage_ != null) ? ((int)this.stage_.GetDepartCost()) : 0);
                            if (result3 == 0)
                            {
                                this.dialog_.value3_ = 1;
                            }
                            else
                            {
                                this.dialog_.value3_ = 0;
                            }
                            return base.Push(this.dialog_);
                        }
                    }
                    this.dialog_ = (SubForm)null;
                }
                int menuSelect = this.selects_[1];
                int max = 4;
                if (!this.enableInventory_)
                {
                    max = 3;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.selects_[1] = (this.selects_[1] - 1 + max) % max;
                }
                else if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.selects_[1] = (this.selects_[1] + 1 + max) % max;
                }
                // a new row starts at its first slot (the rows have other lengths)
                if (menuSelect != this.selects_[1])
                {
                    this.selects_[0] = 0;
                }
                max = 1;
                if (this.selects_[1] == 0)
                {
                    max = 3;
                }
                else if (this.selects_[1] == 1)
                {
                    max = 3;
                }
                else if (this.selects_[1] == 2 && this.enableInventory_)
                {
                    max = this.adventureInventory_.Length;
                    if (this.apdat_.Check(131072L))
                    {
                        max++;
                    }
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.selects_[0] = (this.selects_[0] - 1 + max) % max;
                }
                else if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.selects_[0] = (this.selects_[0] + 1 + max) % max;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    int menu = this.selects_[0];
                    int menuSelect3 = this.selects_[1];
                    if (menuSelect3 == 0)
                    {
                        data.Character c = (this.qlist1_[menu][0] != -1) ? this.apdat_.characters_[this.qlist1_[menu][0]] : ((data.Character)null);
                        Airplane a = (this.qlist1_[menu][1] != -1) ? ((Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[menu][1])) : ((Airplane)null);
                        this.apdat_.ClearTouchGuide(29);
                        int pCount = 0;
                        for (int k3 = 0; k3 < this.qlist1_.Length; k3++)
                        {
                            if (k3 != menu && this.qlist1_[k3][1] != -1)
                            {
                                pCount++;
                            }
                        }
                        if (pCount >= this.apdat_.airplanes_.Size())
                        {
                            return this.Push(MyFormBase.LT("搭乗可能な飛行機が\n残っていません"));
                        }
                        this.dialog_ = new SubForm(TYPE_BOARD_AIRPLANELIST);
                        this.dialog_.airplane_ = a;
                        this.dialog_.chara_ = c;
                        this.dialog_.qlist1_ = this.qlist1_;
                        return base.Push(this.dialog_);
                    }
                    if (menuSelect3 == 1)
                    {
                        data.Character pilot = (this.qlist1_[menu][0] != -1) ? this.apdat_.characters_[this.qlist1_[menu][0]] : ((data.Character)null);
                        Airplane a2 = (this.qlist1_[menu][1] != -1) ? ((Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[menu][1])) : ((Airplane)null);
                        this.apdat_.ClearTouchGuide(28);
                        int j4 = 0;
                        java.util.Vector charalist = new java.util.Vector();
                        for (int l = 0; l < this.apdat_.members_.Size(); l++)
                        {
                            data.Character chara = (data.Character)this.apdat_.members_.ElementAt(l);
                            bool exist = true;
                            for (int k4 = 0; k4 < this.qlist1_.Length; k4++)
                            {
                                if (menu != k4 && this.qlist1_[k4][0] == chara.id_)
                                {
                                    exist = false;
                                }
                            }
                            if (exist)
                            {
                                charalist.AddElement(new JInteger(chara.id_));
                                if (pilot == chara)
                                {
                                    j4 = charalist.Size() - 1;
                                }
                            }
                        }
                        if (charalist.Size() == 0)
                        {
                            return this.Push(MyFormBase.LT("搭乗可能な乗員が\n残っていません"));
                        }
                        this.dialog_ = new SubForm(TYPE_PILOT_SELECT);
                        this.dialog_.list1_ = main.Util.IntegerVectorToIntAry(charalist);
                        this.dialog_.chara_ = pilot;
                        return base.Push(this.dialog_);
                    }
                    if (menuSelect3 == 2 && this.enableInventory_)
                    {
                        if (menu < this.adventureInventory_.Length)
                        {
                            long medal = (this.stage_ == null) ? 0L : this.stage_.GetDepartCost();
                            if (this.itemData_ != null && this.value3_ == 0)
                            {
                                medal += this.itemData_.GetPrice();
                            }
                            for (int k5 = 0; k5 < this.adventureInventory_.Length; k5++)
                            {
                                if (k5 != menu && this.adventureInventory_[k5][0] != -1 && this.adventureInventory_[k5][1] == 1)
                                {
                                    medal += this.apdat_.itemData_[this.adventureInventory_[k5][0]].GetPrice();
                                }
                            }
                            this.dialog_ = new SubForm(TYPE_INVENTORY_SELECT);
                            this.dialog_.object_ = this.adventureInventory_[menu];
                            this.dialog_.value1_ = (int)medal;
                            return base.Push(this.dialog_);
                        }
                        if (this.itemData_ == null)
                        {
                            this.value3_ = -1;
                        }
                        if (this.apdat_.itemData_[5].GetStock() > 0L && this.value3_ == -1)
                        {
                            if (!this.apdat_.CheckAlreadyEvent(340))
                            {
                                this.apdat_.ExecEvent(340, JString.ValueOf(this.apdat_.itemData_[5].GetStock()));
                            }
                            return this.Push(MyFormBase.LT("<0>を利用しますか？", this.apdat_.itemData_[5].name_), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                        this.apdat_.ExecEvent(232);
                        if (this.value3_ == -1)
                        {
                            this.value3_ = 0;
                        }
                        long departCost = (this.stage_ == null) ? 0L : this.stage_.GetDepartCost();
                        for (int k6 = 0; k6 < this.adventureInventory_.Length; k6++)
                        {
                            if (this.adventureInventory_[k6][0] != -1 && this.adventureInventory_[k6][1] == 1)
                            {
                                departCost += this.apdat_.itemData_[this.adventureInventory_[k6][0]].GetPrice();
                            }
                        }
                        this.dialog_ = new SubForm(TYPE_LUNCH_SELECT);
                        this.dialog_.itemData_ = this.itemData_;
                        this.dialog_.value1_ = (int)departCost;
                        this.dialog_.value3_ = this.value3_;
                        return base.Push(this.dialog_);
                    }
                    if (menuSelect3 == 3 || (menuSelect3 == 2 && !this.enableInventory_))
                    {
                        int boardCount = 0;
                        int weightOver = 0;
                        int noWeapon = 0;
                        for (int l = 0; l < this.qlist1_.Length; l++)
                        {
                            if (this.qlist1_[l][0] != -1 && this.qlist1_[l][1] != -1)
                            {
                                boardCount++;
                                Airplane plane = (Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[l][1]);
                                if (plane.IsWeightOver())
                                {
                                    weightOver++;
                                }
                                bool weaponless = true;
                                for (int k7 = 0; k7 < plane.parts_[1].Length; k7++)
                                {
                                    if (plane.parts_[1][k7] != null)
                                    {
                                        weaponless = false;
                                    }
                                }
                                if (weaponless)
                                {
                                    noWeapon++;
                                }
                            }
                        }
                        if (boardCount == 0)
                        {
                            return this.Push(MyFormBase.LT("搭乗機を\n設定してください"));
                        }
                        if (this.enableInventory_)
                        {
                            long departCost = 0L;
                            if (this.stage_ != null)
                            {
                                departCost = this.stage_.GetDepartCost();
                            }
                            if (this.itemData_ != null && this.value3_ == 0)
                            {
                                departCost += this.itemData_.GetPrice();
                            }
                            for (int k8 = 0; k8 < this.adventureInventory_.Length; k8++)
                            {
                                if (this.adventureInventory_[k8][0] != -1 && this.adventureInventory_[k8][1] == 1)
                                {
                                    departCost += this.apdat_.itemData_[this.adventureInventory_[k8][0]].GetPrice();
                                }
                            }
                            if (!this.apdat_.CheckMoney(departCost))
                            {
                                return this.Push(MyFormBase.LT("費用が不足しています"));
                            }
                        }
                        if (noWeapon > 0)
                        {
                            this.dialog_ = MakeDialog(MyFormBase.LT("兵器を装備していない機体が\nありますが、出発しますか？"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE), 1);
                            this.dialog_.dialogId_ = DLGID_DEPATURE;
                            return base.Push(this.dialog_);
                        }
                        if (weightOver > 0)
                        {
                            if (!this.apdat_.CheckAlreadyEvent(460))
                            {
                                this.apdat_.ExecEvent(460, JString.ValueOf(weightOver));
                            }
                            this.dialog_ = MakeDialog(MyFormBase.LT("重量オーバーしていますが、\n出発しますか？"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE), 1);
                            this.dialog_.dialogId_ = DLGID_DEPATURE;
                            return base.Push(this.dialog_);
                        }
                        decide2 = true;
                    }
                }
                else
                {
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        this.RecordSortie();
                        return base.Pop();
                    }
                    if (this.apdat_.IsPushSoftLabel(15))
                    {
                        int menu2 = this.selects_[0];
                        int menuSelect4 = this.selects_[1];
                        if (menuSelect4 == 0)
                        {
                            this.qlist1_[menu2][1] = -1;
                        }
                        else if (menuSelect4 == 1)
                        {
                            this.qlist1_[menu2][0] = -1;
                        }
                        else if (menuSelect4 == 2 && this.enableInventory_)
                        {
                            if (menu2 < this.adventureInventory_.Length)
                            {
                                this.adventureInventory_[menu2][0] = -1;
                            }
                            else
                            {
                                this.itemData_ = (data.ItemData)null;
                            }
                        }
                    }
                    else
                    {
                        if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                        {
                            int menu3 = this.selects_[0];
                            Airplane a3 = (this.qlist1_[menu3][1] != -1) ? ((Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[menu3][1])) : ((Airplane)null);
                            this.dialog_ = new SubForm(TYPE_AIRPLANE_INFO);
                            this.dialog_.airplane_ = a3;
                            return base.Push(this.dialog_);
                        }
                        if (this.apdat_.IsPushSoftLabel(57))
                        {
                            base.Push(new SubForm(TYPE_ARENA_EXPLAIN));
                        }
                        else if (this.apdat_.IsPushSoftLabel(58))
                        {
                            int repair = 0;
                            for (int k9 = 0; k9 < this.qlist1_.Length; k9++)
                            {
                                Airplane plane = (this.qlist1_[k9][1] != -1) ? ((Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[k9][1])) : ((Airplane)null);
                                if (plane != null && plane.durability_ < plane.GetDurabilityMax(true))
                                {
                                    repair += plane.GetRepairCost();
                                }
                            }
                            if ((int)this.apdat_.save_.ints[15] < repair)
                            {
                                return this.Push(MyFormBase.LT("<0>が不足しています\n必要ﾎﾟｲﾝﾄ:<co=255,0,0><1>P</co>", "ﾏｲﾙﾎﾟｲﾝﾄ\t" + repair));
                            }
                            this.dialog_ = MakeDialog(MyFormBase.LT("<0>を<co=60,100,200><1>P</co>使用して\n全ての機体を修理します", "ﾏｲﾙﾎﾟｲﾝﾄ\t" + repair), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                            this.dialog_.dialogId_ = DLGID_REPAIR;
                            return base.Push(this.dialog_);
                        }
                    }
                }
                if (decide2)
                {
                    if (this.stage_ != null)
                    {
                        this.stage_.UpdateMap();
                    }
                    this.apdat_.ResetFormation();
                    int memberMax = 4;
                    if (this.type_ == TYPE_ADVENTURE_PLAN)
                    {
                        memberMax = ((!this.stage_.IsChallenge()) ? 3 : 2);
                    }
                    for (int k10 = 0; k10 < memberMax; k10++)
                    {
                        if (this.qlist1_[k10][0] != -1 && this.qlist1_[k10][1] != -1)
                        {
                            data.Character member = this.apdat_.characters_[this.qlist1_[k10][0]];
                            member.plane_ = (Airplane)this.apdat_.airplanes_.ElementAt(this.qlist1_[k10][1]);
                            this.apdat_.battleTeam_[k10] = member;
                        }
                    }
                    this.RecordSortie();
                    if (this.type_ == TYPE_ARENA_PLAN)
                    {
                        this.ThreadStart(1, (object[])null);
                    }
                    else if (this.quest_ != null && this.quest_.questType_ == 2)
                    {
                        data.Character client = this.apdat_.characters_[this.quest_.client_];
                        client.SetEscort(this.quest_);
                        this.apdat_.battleTeam_[3] = client;
                        System.Collections.Generic.List<data.Character> list = new System.Collections.Generic.List<data.Character>();
                        for (int i2 = 0; i2 < 3; i2++)
                        {
                            if (this.apdat_.battleTeam_[i2] != null)
                            {
                                list.Add(this.apdat_.battleTeam_[i2]);
                            }
                        }
                        for (int j5 = 0; j5 < 8; j5++)
                        {
                            int status = 0;
                            for (int l2 = 0; l2 < list.Count; l2++)
                            {
                                status += list[l2].GetStatus(j5);
                            }
                            client.status_[j5] = (short)(status / list.Count);
                        }
                        this.ThreadStart(1, (object[])null);
                    }
                    else if (this.stage_.IsChallenge())
                    {
                        this.ThreadStart(14, (object[])null);
                    }
                    else if (this.apdat_.Check(4L))
                    {
                        this.ThreadStart(0, (object[])null);
                    }
                    else
                    {
                        this.ThreadStart(1, (object[])null);
                    }
                    return true;
                }
            }
            else if (this.type_ == TYPE_LOGIN_NEWS)
            {
                if (this.textLay_ != null)
                {
                    int max3 = this.textLay_.GetHeight() - this.textLay_.GetRenderingHeight();
                    if (max3 > 0)
                    {
                        int speed3 = 18;
                        int move = 0;
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                        {
                            move = -speed3;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                        {
                            move = speed3;
                        }
                        this.scrollValue_ = main.AppData.Clamp(this.scrollValue_ + move, 0, max3);
                    }
                }
                this.frame_++;
                if (this.mode_ == 0 && this.frame_ >= 5)
                {
                    this.mode_ = 1;
                }
                if (this.mode_ == 1)
                {
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        return base.Pop();
                    }
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_FLOOR_EDIT)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_DIALOG)
                    {
                        if (this.dialog_.result_ == 0)
                        {
                            if (this.apdat_.itemData_[126].GetStock() > 0L)
                            {
                                this.apdat_.itemData_[126].AddStock(-1L);
                            }
                            else
                            {
                                long cost2 = this.apdat_.hangar_.GetExpandCost();
                                this.apdat_.SubMoney(cost2);
                            }
                            this.floor_ = this.floorTable_[this.select_][this.select2_];
                            this.mode_ = 3;
                            this.frame_ = 0;
                            this.list5_ = new int[5];
                            this.list5_[2] = -60;
                            if (this.apdat_.itemData_[126].state_ == 0)
                            {
                                this.apdat_.itemData_[126].Find();
                            }
                        }
                    }
                    else if (this.dialog_.type_ == TYPE_FLOOR_BUILD && this.dialog_.result_ == 0)
                    {
                        HangarFloor removeFloor = this.dialog_.floor_;
                        if (removeFloor.laboTask_ != null)
                        {
                            removeFloor.laboTask_.Cancel();
                        }
                        this.floor_ = removeFloor;
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                    else if (this.dialog_.type_ == TYPE_CREATE_FLOOR_SELECT && this.dialog_.result_ != -1)
                    {
                        HangarFloor floor = this.dialog_.floor_;
                        this.floorData_ = this.dialog_.floorData_;
                        int speed = this.dialog_.value3_;
                        long timelength = this.floorData_.GetBuildTimeLength(speed);
                        if (speed > 0)
                        {
                            main.Counter.CountUp(main.Counter.Type.Speed, speed, null);
                            this.apdat_.SubMedal(speed, 4, new int[0]);
                        }
                        this.apdat_.SubMoney(this.floorData_.GetBuildCost());
                        this.value3_ = speed;
                        this.floor_ = floor;
                        this.mode_ = 1;
                        this.frame_ = 0;
                        if (timelength > 0L)
                        {
                            this.apdat_.PlaySe(24);
                            this.mode_ = 4;
                        }
                    }
                    this.dialog_ = null;
                }
                if (this.mode_ == 0)
                {
                    this.ScrollControl(this.floorTable_.Length, 4);
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        this.select2_ = (this.select2_ - 1 + this.floorTable_[this.select_].Length) % this.floorTable_[this.select_].Length;
                    }
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.select2_ = (this.select2_ + 1 + this.floorTable_[this.select_].Length) % this.floorTable_[this.select_].Length;
                    }
                    if (this.floorEditScroll_ != this.scrollValue_)
                    {
                        Image[][] movedImage = JTool.MakeArray<Image[][]>(new int[2] { this.floorTable_.Length, 2 });
                        for (int i3 = 0; i3 < this.floorEditImage_.Length; i3++)
                        {
                            for (int j6 = 0; j6 < this.floorEditImage_[i3].Length; j6++)
                            {
                                movedImage[this.floorEditScroll_ + i3][j6] = this.floorEditImage_[i3][j6];
                                this.floorEditImage_[i3][j6] = null;
                            }
                        }
                        for (int k11 = 0; k11 < this.floorEditImage_.Length; k11++)
                        {
                            for (int l3 = 0; l3 < this.floorEditImage_[k11].Length; l3++)
                            {
                                this.floorEditImage_[k11][l3] = movedImage[this.scrollValue_ + k11][l3];
                                movedImage[this.scrollValue_ + k11][l3] = null;
                            }
                        }
                        for (int i4 = 0; i4 < movedImage.Length; i4++)
                        {
                            for (int j7 = 0; j7 < movedImage[i4].Length; j7++)
                            {
                                if (movedImage[i4][j7] != null)
                                {
                                    movedImage[i4][j7].Dispose();
                                }
                                movedImage[i4][j7] = null;
                            }
                        }
                    }
                    this.floorEditScroll_ = this.scrollValue_;
                    if (this.floorTable_[this.select_][this.select2_] == null)
                    {
                        this.select2_ = (this.select2_ + 1) % 2;
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        HangarFloor selectedFloor = this.floorTable_[this.select_][this.select2_];
                        if (selectedFloor != null)
                        {
                            if (selectedFloor.modelId_ == -1)
                            {
                                if (this.apdat_.itemData_[126].GetStock() > 0L)
                                {
                                    return this.Push(MyFormBase.LT("<0>を使い、\n部屋を増やします", this.apdat_.itemData_[126].GetName()), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                                }
                                long need3 = this.apdat_.hangar_.GetExpandCost();
                                if (!this.apdat_.CheckMoney(need3))
                                {
                                    return this.Push(MyFormBase.LT("お金が足りません"));
                                }
                                return this.Push(MyFormBase.LT("<0>支払い、\n部屋を増やします", MyFormBase.YEN(need3)), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                            }
                            if (selectedFloor.modelId_ == 0)
                            {
                                this.dialog_ = new SubForm(TYPE_CREATE_FLOOR_SELECT);
                                this.dialog_.floor_ = selectedFloor;
                                return base.Push(this.dialog_);
                            }
                            this.dialog_ = new SubForm(TYPE_FLOOR_BUILD);
                            this.dialog_.floor_ = selectedFloor;
                            return base.Push(this.dialog_);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        this.apdat_.ExecEvent(345);
                        return base.Pop();
                    }
                    else if (this.apdat_.IsPushSoftLabel(21))
                    {
                        System.Collections.Generic.Dictionary<HangarFloor, Image> saveFloorImage = new System.Collections.Generic.Dictionary<HangarFloor, Image>();
                        for (int i5 = 0; i5 < this.floorEditImage_.Length; i5++)
                        {
                            for (int j8 = 0; j8 < this.floorEditImage_[i5].Length; j8++)
                            {
                                if (this.floorTable_[this.floorEditScroll_ + i5][j8] != null)
                                {
                                    saveFloorImage[this.floorTable_[this.floorEditScroll_ + i5][j8]] = this.floorEditImage_[i5][j8];
                                }
                                this.floorEditImage_[i5][j8] = null;
                            }
                        }
                        java.util.Vector floors = new java.util.Vector();
                        java.util.Vector floorOrders = new java.util.Vector();
                        for (int i6 = 0; i6 < this.apdat_.hangar_.floors_.Length; i6++)
                        {
                            for (int j9 = 0; j9 < this.apdat_.hangar_.floors_[i6].Length; j9++)
                            {
                                if (this.apdat_.hangar_.floors_[i6][j9] != null)
                                {
                                    HangarFloor hangarFloor = this.apdat_.hangar_.floors_[i6][j9];
                                    floors.AddElement(hangarFloor);
                                    int order = hangarFloor.GetData().priority_ * 1000000 - hangarFloor.modelId_ * 1000 - hangarFloor.number_;
                                    floorOrders.AddElement(new JInteger(order));
                                    this.apdat_.hangar_.floors_[i6][j9] = null;
                                }
                            }
                        }
                        for (int k12 = 0; k12 < floors.Size() - 1; k12++)
                        {
                            for (int l4 = floors.Size() - 1; l4 > k12; l4--)
                            {
                                if (((JInteger)floorOrders.ElementAt(l4 - 1)).IntValue() < ((JInteger)floorOrders.ElementAt(l4)).IntValue())
                                {
                                    main.Util.ArrayChange(floors, l4 - 1, l4);
                                    main.Util.ArrayChange(floorOrders, l4 - 1, l4);
                                }
                            }
                        }
                        for (int i7 = 0; i7 < floors.Size(); i7++)
                        {
                            HangarFloor floor = (HangarFloor)floors.ElementAt(i7);
                            int xi = i7 % 2;
                            int yi = i7 / 2;
                            floor.xi_ = xi;
                            floor.yi_ = yi;
                            int[] position = this.apdat_.hangar_.GetFloorPosition(xi, yi);
                            floor.x_ = position[0];
                            floor.h_ = position[1] + 72;
                            this.apdat_.hangar_.floors_[yi][xi] = floor;
                        }
                        this.floorTable_ = this.GetFloorEditTable();
                        for (int i8 = 0; i8 < this.floorEditImage_.Length; i8++)
                        {
                            for (int j10 = 0; j10 < this.floorEditImage_[i8].Length; j10++)
                            {
                                int tableRow = this.floorEditScroll_ + i8;
                                HangarFloor floor = this.floorTable_[tableRow][j10];
                                if (floor != null && saveFloorImage.ContainsKey(floor))
                                {
                                    this.floorEditImage_[i8][j10] = saveFloorImage[floor];
                                    saveFloorImage.Remove(floor);
                                }
                            }
                        }
                        for (int i9 = 0; i9 < saveFloorImage.Values.Count; i9++)
                        {
                            saveFloorImage.Values.ElementAt(i9).Dispose();
                        }
                        saveFloorImage.Clear();
                    }
                }
                else if (this.mode_ == 1)
                {
                    this.frame_++;
                    if (this.frame_ == 35)
                    {
                        this.apdat_.PlaySe(6);
                        this.apdat_.hangar_.BuildFloor(this.floorData_.id_, this.floor_, true, this.value3_);
                        this.floorData_.haveNum_ = main.AppData.ClampMin(this.floorData_.haveNum_ - 1, 0);
                        this.floorTable_ = this.GetFloorEditTable();
                        int ry3 = this.floor_.yi_ - this.floorEditScroll_;
                        if (0 <= ry3 && ry3 < this.floorEditImage_.Length && this.floorEditImage_[ry3][this.floor_.xi_] != null)
                        {
                            this.floorEditImage_[ry3][this.floor_.xi_].Dispose();
                            this.floorEditImage_[ry3][this.floor_.xi_] = null;
                        }
                    }
                    if (this.frame_ >= 65)
                    {
                        this.mode_ = 0;
                        this.frame_ = 0;
                        this.apdat_.save_.ints[93]++;
                    }
                }
                else if (this.mode_ == 4)
                {
                    this.frame_++;
                    if (this.frame_ >= 28)
                    {
                        this.apdat_.hangar_.BuildFloor(this.floorData_.id_, this.floor_, false, this.value3_);
                        this.floorData_.haveNum_ = main.AppData.ClampMin(this.floorData_.haveNum_ - 1, 0);
                        this.floorTable_ = this.GetFloorEditTable();
                        int ry2 = this.floor_.yi_ - this.floorEditScroll_;
                        if (0 <= ry2 && ry2 < this.floorEditImage_.Length && this.floorEditImage_[ry2][this.floor_.xi_] != null)
                        {
                            this.floorEditImage_[ry2][this.floor_.xi_].Dispose();
                            this.floorEditImage_[ry2][this.floor_.xi_] = null;
                        }
                        this.mode_ = 0;
                        this.frame_ = 0;
                        this.apdat_.save_.ints[93]++;
                    }
                }
                else if (this.mode_ == 2)
                {
                    this.frame_++;
                    if (this.frame_ == 23)
                    {
                        this.apdat_.PlaySe(22);
                    }
                    if (this.frame_ == 24)
                    {
                        if (this.floor_.modelId_ == 1 && this.floor_.planes_[0] != null)
                        {
                            this.floor_.planes_[0].ChangeState(2);
                            this.apdat_.RemoveAirplane(this.floor_.planes_[0]);
                            this.floor_.planes_[0] = null;
                        }
                        this.floor_.GetData().haveNum_++;
                        this.apdat_.hangar_.DestructFloor(this.floor_);
                        int ry2 = this.floor_.yi_ - this.floorEditScroll_;
                        if (0 <= ry2 && ry2 < this.floorEditImage_.Length && this.floorEditImage_[ry2][this.floor_.xi_] != null)
                        {
                            this.floorEditImage_[ry2][this.floor_.xi_].Dispose();
                            this.floorEditImage_[ry2][this.floor_.xi_] = null;
                        }
                        this.floorTable_ = this.GetFloorEditTable();
                    }
                    if (this.frame_ >= 45)
                    {
                        this.mode_ = 0;
                        this.frame_ = 0;
                    }
                }
                else if (this.mode_ == 3)
                {
                    this.frame_++;
                    this.list5_[1]++;
                    if (this.list5_[0] == 0)
                    {
                        this.list5_[2] += Graph.Easing(10, 0, 20, this.list5_[1], -80);
                        if (this.list5_[1] >= 20)
                        {
                            this.list5_[0] = 1;
                            this.list5_[1] = 0;
                            this.list5_[3] = 1;
                            this.list5_[4] = 2;
                        }
                    }
                    else if (this.list5_[0] == 1 || this.list5_[0] == 2)
                    {
                        if (this.list5_[0] == 1)
                        {
                            this.list5_[2]--;
                            if (this.list5_[2] == -1)
                            {
                                this.list5_[0] = 2;
                                this.list5_[1] = 0;
                            }
                        }
                        else if (this.list5_[0] == 2 && this.list5_[1] == 2)
                        {
                            this.list5_[0] = 3;
                            this.list5_[1] = 0;
                            this.list5_[2] = 0;
                        }
                        if (this.list5_[0] == 1)
                        {
                            this.list5_[4]++;
                            if (this.list5_[4] >= 4)
                            {
                                this.list5_[3] = (this.list5_[3] + 1) % 4;
                                this.list5_[4] = 0;
                            }
                        }
                    }
                    else if (this.list5_[0] == 3 && this.list5_[1] >= 30)
                    {
                        this.apdat_.hangar_.ExpandFloor();
                        this.floorTable_ = this.GetFloorEditTable();
                        this.mode_ = 0;
                        this.frame_ = 0;
                        this.apdat_.hangar_.expandFloorNum_++;
                        int ry2 = this.floor_.yi_ - this.floorEditScroll_;
                        if (0 <= ry2 && ry2 < this.floorEditImage_.Length && this.floorEditImage_[ry2][this.floor_.xi_] != null)
                        {
                            this.floorEditImage_[ry2][this.floor_.xi_].Dispose();
                            this.floorEditImage_[ry2][this.floor_.xi_] = null;
                        }
                    }
                }
                for (int yy = 0; yy < this.floorEditImage_.Length; yy++)
                {
                    for (int xx = 0; xx < this.floorEditImage_[yy].Length; xx++)
                    {
                        Hangar hangar = this.apdat_.hangar_;
                        if (this.floorEditImage_[yy][xx] != null || this.floorTable_[this.scrollValue_ + yy][xx] == null)
                        {
                            continue;
                        }
                        int FLOOR_HEIGHT = 54;
                        int FLOOR_WIDTH = 188;
                        int scale = 100;
                        this.floorEditImage_[yy][xx] = Image.CreateImage(FLOOR_WIDTH, FLOOR_HEIGHT, Image.Format.ARGB888, unchecked((Image.Filter)(-1)));
                        Offscreen.Render(this.floorEditImage_[yy][xx], delegate(Graphics g, Offscreen off)
                        {
                            HangarFloor floor = this.floorTable_[this.scrollValue_ + yy][xx];
                            int x3 = FLOOR_WIDTH / 2;
                            int y3 = FLOOR_HEIGHT + 2;
                            if (floor.modelId_ == -1)
                            {
                                bririlin.unity.ui.Matrix unityMatrix = new bririlin.unity.ui.Matrix();
                                unityMatrix.SetScale((float)scale / 100f, (float)scale / 100f, 0f, 0f);
                                g.PushMatrix(unityMatrix);
                                this.apdat_.resHangar_.DrawSeb(g, (float)x3, (float)y3, 37, xx);
                                g.PopMatrix();
                            }
                            else
                            {
                                int frame = floor.GetData().seb_;
                                if (floor.state_ == 1)
                                {
                                    frame = 46;
                                }
                                bririlin.unity.ui.Matrix unityMatrix2 = new bririlin.unity.ui.Matrix();
                                unityMatrix2.SetScale((float)scale / 100f, (float)scale / 100f, 0f, 0f);
                                g.PushMatrix(unityMatrix2);
                                this.apdat_.resHangar_.DrawSeb(g, (float)x3, (float)y3, 37, xx);
                                this.apdat_.resHangar_.DrawSeb(g, (float)x3, (float)y3, frame, 0);
                                g.PopMatrix();
                                if (floor.modelId_ == 1 && floor.planes_[0] != null)
                                {
                                    this.apdat_.DrawAirplane(g, x3, y3 - (int)(15 * scale / 100f), 0, 2, floor.planes_[0], 0, (data.Character)null, 3, scale, true, 0, false);
                                }
                            }
                            return true;
                        });
                    }
                }
            }
            else if (this.type_ == TYPE_FLOOR_INFO)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_DIALOG)
                    {
                        if (this.dialog_.result_ == 0)
                        {
                            if (this.floor_.modelId_ == 2)
                            {
                                this.apdat_.ExecEvent(317);
                            }
                            else if (this.floor_.modelId_ == 3)
                            {
                                this.apdat_.ExecEvent(318);
                            }
                            this.floor_.laboTask_.Cancel();
                            this.formMan_.DrawAllForms();
                        }
                    }
                    else if (this.dialog_.type_ == TYPE_WORK_SPEEDUP)
                    {
                        if (this.dialog_.result_ == 0)
                        {
                            return base.Pop();
                        }
                    }
                    else if (this.dialog_.result_ != -1)
                    {
                        return base.Pop();
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.ary1_ != (java.util.Vector)null)
                {
                    int key = this.page_;
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        this.page_ = (this.page_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.page_ = (this.page_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
                    }
                    if (key != this.page_)
                    {
                        this.floor_ = (HangarFloor)this.ary1_.ElementAt(this.page_);
                        System.Collections.Generic.List<int[]> select = new System.Collections.Generic.List<int[]>();
                        if (this.floor_.modelId_ == 2)
                        {
                            select.Add(new int[2] { 0, 1 });
                            select.Add(new int[2] { 1, 1 });
                        }
                        else if (this.floor_.modelId_ == 3)
                        {
                            select.Add(new int[2] { 2, 1 });
                            select.Add(new int[2] { 3, 1 });
                        }
                        this.qlist1_ = select.ToArray();
                        this.UpdateLaboMenu();
                    }
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    LaboTask labotask = this.floor_.laboTask_;
                    if (this.floor_.state_ == 1)
                    {
                        this.dialog_ = new SubForm(TYPE_WORK_SPEEDUP);
                        this.dialog_.floor_ = this.floor_;
                        return base.Push(this.dialog_);
                    }
                    if (labotask != null)
                    {
                        if (labotask.type_ == -1)
                        {
                            int id2 = this.qlist1_[this.select_][0];
                            int count2 = this.qlist1_[this.select_][1];
                            if (id2 == 0)
                            {
                                if (count2 == 0)
                                {
                                    return this.Push(MyFormBase.LT("ｶｽﾀｸｲｽﾞ可能な機体がありません"));
                                }
                                this.dialog_ = new SubForm(TYPE_IMPROVE_PLANE_SELECT);
                                this.dialog_.floor_ = this.floor_;
                                return base.Push(this.dialog_);
                            }
                            if (id2 == 1)
                            {
                                if (count2 == 0)
                                {
                                    return this.Push(MyFormBase.LT("改良可能なパーツがありません"));
                                }
                                this.dialog_ = new SubForm(TYPE_REINFORCE_PARTS_SELECT);
                                this.dialog_.floor_ = this.floor_;
                                return base.Push(this.dialog_);
                            }
                            if (id2 == 2)
                            {
                                if (count2 == 0)
                                {
                                    return this.Push(MyFormBase.LT("解析可能なｱｲﾃﾑがありません"));
                                }
                                this.dialog_ = new SubForm(TYPE_ANALYZE);
                                this.dialog_.floor_ = this.floor_;
                                return base.Push(this.dialog_);
                            }
                            if (id2 == 3)
                            {
                                this.dialog_ = new SubForm(TYPE_LVUP_TECHNOLOGY_LIST);
                                this.dialog_.floor_ = this.floor_;
                                return base.Push(this.dialog_);
                            }
                        }
                        else if (labotask.type_ != -1)
                        {
                            if (this.select2_ == 0)
                            {
                                this.dialog_ = new SubForm(TYPE_WORK_SPEEDUP);
                                this.dialog_.floor_ = this.floor_;
                                return base.Push(this.dialog_);
                            }
                            if (this.floor_.laboTask_.type_ == 3)
                            {
                                return this.Push(MyFormBase.LT("作業を中止しますか？\n<co=255,0,0>※ｱｲﾃﾑは消失します</co>"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                            }
                            return this.Push(MyFormBase.LT("作業を中止します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                    }
                    else if (this.floor_.modelId_ == 1)
                    {
                        if (this.floor_.planes_[0] != null)
                        {
                            SubForm planeForm = new SubForm(TYPE_AIRPLANE_INFO);
                            planeForm.list1_ = new int[1] { this.apdat_.airplanes_.IndexOf(this.floor_.planes_[0]) };
                            planeForm.airplane_ = this.floor_.planes_[0];
                            return base.Push(planeForm);
                        }
                    }
                    else if (this.floor_.modelId_ == 4)
                    {
                        SubForm belongingsForm = new SubForm(TYPE_BELONGINGS);
                        return base.Push(belongingsForm);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_FLOOR_BUILD)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        return this.Pop(0);
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.floor_.modelId_ == 1 && this.apdat_.hangar_.GetFloorNum(this.floor_.modelId_, false) == 1)
                    {
                        return this.Push(MyFormBase.LT("最後の格納庫は撤去出来ません"));
                    }
                    if (this.floor_.modelId_ == 1 && this.floor_.planes_[0] != null)
                    {
                        return this.Push(MyFormBase.LT("飛行機がある格納庫は\n撤去出来ません"));
                    }
                    if (this.floor_.laboTask_ != null)
                    {
                        if (this.floor_.laboTask_.type_ == 3)
                        {
                            return this.Push(MyFormBase.LT("部屋を撤去しますか？\n<co=255,0,0>※ｱｲﾃﾑは消失します</co>"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                        if (this.floor_.laboTask_.type_ != -1)
                        {
                            return this.Push(MyFormBase.LT("作業を中止して、\n部屋を撤去します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                    }
                    return this.Push(MyFormBase.LT("部屋を撤去します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CREATE_FLOOR_SELECT)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ != -1)
                    {
                        this.floorData_ = this.dialog_.floorData_;
                        this.value3_ = this.dialog_.value3_;
                        return this.Pop(this.floorData_.id_);
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    data.FloorData floorData = this.apdat_.floorData_[this.list1_[this.page_]];
                    if (floorData.IsUnique() && floorData.haveNum_ <= 0)
                    {
                        return this.Push(MyFormBase.LT("在庫がありません\n既存の部屋を撤去してください"));
                    }
                    long cost3 = floorData.GetBuildCost();
                    if (!this.apdat_.CheckMoney(cost3))
                    {
                        return this.Push(MyFormBase.LT("お金が足りません"));
                    }
                    this.dialog_ = new SubForm(TYPE_BUILD_CONFIRM);
                    this.dialog_.floor_ = this.floor_;
                    this.dialog_.floorData_ = floorData;
                    return base.Push(this.dialog_);
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CHOOSE_PARTS_SE)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        if (this.value1_ != 0)
                        {
                            for (int j4 = 0; j4 < this.parts_.specialEffects_.Size(); j4++)
                            {
                                int[] effectcheck = (int[])this.parts_.specialEffects_.ElementAt(j4);
                                if (effectcheck[3] == 1)
                                {
                                    continue;
                                }
                                JSystem.Arraycopy((object)this.qlist1_[this.value1_], 0, (object)effectcheck, 0, effectcheck.Length);
                                break;
                            }
                        }
                        return base.Pop();
                    }
                    this.value1_ = -1;
                    this.dialog_ = (SubForm)null;
                }
                if (this.value2_ == 0)
                {
                    this.apdat_.ExecEvent(272, this.parts_.GetName());
                    this.value2_ = 1;
                    return true;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    this.value1_ = this.select_;
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    this.value1_ = 0;
                }
                if (this.value1_ != -1)
                {
                    int[] effect = this.qlist1_[this.value1_];
                    string name = this.apdat_.specialEffectData_[effect[0]].name_;
                    if (effect[2] == 1)
                    {
                        name = name + "+" + effect[1] + "%";
                    }
                    else
                    {
                        name = name + "+" + effect[1];
                    }
                    return this.Push(MyFormBase.LT("", name), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                }
            }
            else if (this.type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        if (this.value1_ != 0)
                        {
                            this.parts_.SetAttribute(this.list1_[this.value1_]);
                        }
                        return base.Pop();
                    }
                    this.value1_ = -1;
                    this.dialog_ = (SubForm)null;
                }
                if (this.value2_ == 0)
                {
                    this.apdat_.ExecEvent(273, this.parts_.GetName());
                    this.value2_ = 1;
                    return true;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    this.value1_ = this.select_;
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    this.value1_ = 0;
                }
                if (this.value1_ != -1)
                {
                    return this.Push(MyFormBase.LT("属性:<co=60,100,200><0></co> で\n決定します", this.apdat_.attributeData_[this.list1_[this.value1_]].name_), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                }
            }
            else if (this.type_ == TYPE_PAINT_COLOR)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 1)
                    {
                        this.apdat_.SubMoney((long)this.qlist1_[this.select_][1]);
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.airplane_.color_ == this.qlist1_[this.select_][0])
                    {
                        this.apdat_.ExecEvent(284);
                        return true;
                    }
                    if (!this.apdat_.CheckMoney(this.qlist1_[this.select_][1]))
                    {
                        return this.Push(MyFormBase.LT("お金が足りません"));
                    }
                    this.dialog_ = new SubForm(TYPE_PAINT_EXEC);
                    this.dialog_.airplane_ = this.airplane_;
                    this.dialog_.value1_ = this.qlist1_[this.select_][0];
                    return base.Push(this.dialog_);
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_PAINT_EXEC)
            {
                this.frame_++;
                if (this.mode_ == 0)
                {
                    if (this.frame_ == 1)
                    {
                        this.ThreadStart(6, (object[])null);
                        this.frame_++;
                    }
                }
                else if (this.mode_ == 1)
                {
                    if (this.frame_ == 10)
                    {
                        this.apdat_.PlaySe(6);
                        this.airplane_.SetPaint(this.value1_);
                        this.apdat_.UpdateAirplaneImages(true);
                    }
                    if (this.frame_ >= 20)
                    {
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                }
                else if (this.mode_ == 2 && (this.frame_ == 20 || this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK)))
                {
                    this.apdat_.ExecEvent(282);
                    return this.Pop(1);
                }
            }
            else if (this.type_ == TYPE_PUPIL_MANAGER)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.select_ = (this.select_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.select_ = (this.select_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    int[] pupilMenu = this.qlist1_[this.select_];
                    if (pupilMenu[0] == 5)
                    {
                        if (pupilMenu[1] == 0)
                        {
                            return this.Push(MyFormBase.LT("弟子はいません"));
                        }
                        return base.Push(new SubForm(TYPE_PUPIL_DELETE_LIST));
                    }
                    if (pupilMenu[0] == 4)
                    {
                        return base.Push(new SubForm(TYPE_PUPIL_SELECT_LIST));
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    this.apdat_.ExecEvent(300);
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CONSORT_RESULT)
            {
                this.frame_++;
                this.formMan_.DrawAllForms();
                if (this.mode_ == 0)
                {
                    if (this.frame_ >= 10)
                    {
                        this.mode_ = 1;
                        this.frame_ = 0;
                    }
                }
                else if (this.mode_ == 1)
                {
                    int backup = 2;
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        this.select2_ = main.AppData.Clamp(this.select2_ - 1, 0, backup);
                    }
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.select2_ = main.AppData.Clamp(this.select2_ + 1, 0, backup);
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        this.value1_ = this.select2_ + 1;
                        this.ThreadStart(8, (object[])null);
                    }
                    else
                    {
                        if (this.apdat_.IsPushSoftLabel(3))
                        {
                            return base.Pop();
                        }
                        if (this.apdat_.IsPushSoftLabel(38))
                        {
                            return base.Push(FriendData.GetInstance().GetCurrentForm());
                        }
                        if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                        {
                            MyFriend friend = MyFriend.GetInstance();
                            if (this.chara_.GetBelongTeamId() == null)
                            {
                                return this.Push(MyFormBase.LT("この人にはフレンド\n申請出来ません"));
                            }
                            Friend fr = friend.GetFriend(this.chara_.GetBelongTeamId());
                            if (fr != null)
                            {
                                return base.Push(FriendData.GetInstance().GetCurrentForm(fr));
                            }
                            this.ThreadStart(7, (object[])null);
                        }
                    }
                }
            }
            else if (this.type_ == TYPE_AIRPLANE_BOOKLIST)
            {
                if (this.dialog_ != null)
                {
                    int select = this.dialog_.list1_[this.dialog_.page_];
                    int[] menulist = this.qlist1_[this.page_];
                    for (int j4 = 0; j4 < menulist.Length; j4++)
                    {
                        if (menulist[j4] == select)
                        {
                            this.select_ = j4;
                            this.ScrollUpdate(menulist.Length, 6);
                        }
                    }
                    this.dialog_ = (SubForm)null;
                }
                int key2 = this.page_;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (key2 != this.page_)
                {
                    this.scrollValue_ = (this.select_ = 0);
                }
                int[] planeIds = this.qlist1_[this.page_];
                if (planeIds.Length > 0)
                {
                    this.ScrollControl(planeIds.Length, 6);
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (planeIds[this.select_] != -1 && this.apdat_.airplaneData_[planeIds[this.select_]].isAcquire_)
                    {
                        this.dialog_ = new SubForm(TYPE_AIRPLANE_BOOK);
                        java.util.Vector vec = new java.util.Vector();
                        for (int i4 = 0; i4 < planeIds.Length; i4++)
                        {
                            if (planeIds[i4] != -1 && this.apdat_.airplaneData_[planeIds[i4]].isAcquire_)
                            {
                                vec.AddElement(new JInteger(planeIds[i4]));
                            }
                            if (i4 == this.select_)
                            {
                                this.dialog_.page_ = vec.Size() - 1;
                            }
                        }
                        this.dialog_.list1_ = main.Util.IntegerVectorToIntAry(vec);
                        return base.Push(this.dialog_);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_TARGET_SELECT)
            {
                CommandBox cmd = CommandBox.GetInstance();
                cmd.Update(true);
                FormBase form4 = this.formMan_.GetForm(0);
                if (form4.GetId() == 3)
                {
                    ((FieldForm)(object)form4).ExternalUpdate();
                }
                if (form4.GetId() == 4)
                {
                    ((BattleForm)(object)form4).ExternalUpdate();
                }
                this.formMan_.DrawAllForms();
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    BattleTarget target = cmd.GetSelectTarget();
                    if (target != null && target.IsNg() && target.parts_ != null && target.parts_.useNum_ < target.GetUseNum())
                    {
                        return this.Push(MyFormBase.LT("<0>の残弾数が\n不足しています", target.parts_.GetName()));
                    }
                    if (target != null && target.enable_)
                    {
                        this.apdat_.PlaySe(47);
                        cmd.targetDecide_ = true;
                        this.battleTarget_ = target;
                        return this.Pop(1);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    cmd.SetMode(this.value1_, false);
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CARD_SELECT)
            {
                CommandBox cardBox = CommandBox.GetInstance();
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_CARD_REPAINT && this.dialog_.result_ != -1)
                    {
                        this.card_ = (game.Card)this.apdat_.cards_.ElementAt(cardBox.cardSelect_);
                        return this.Pop(this.dialog_.result_);
                    }
                    this.dialog_ = (SubForm)null;
                }
                cardBox.Update(true);
                FormBase topForm = this.formMan_.GetForm(0);
                if (topForm.GetId() == 3)
                {
                    ((FieldForm)(object)topForm).ExternalUpdate();
                }
                if (topForm.GetId() == 4)
                {
                    ((BattleForm)(object)topForm).ExternalUpdate();
                }
                this.formMan_.DrawAllForms();
                if (cardBox.IsVisible())
                {
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) && cardBox.cardSelect_ != -1)
                    {
                        game.Card card = (game.Card)this.apdat_.cards_.ElementAt(cardBox.cardSelect_);
                        if (this.card_ == card)
                        {
                            return this.Push(MyFormBase.LT("そのカードは選べません"));
                        }
                        if (this.skill_.movementPer_ != -1)
                        {
                            this.apdat_.frmField_.MoveSelectMode(card, this.skill_);
                        }
                        else if (this.skill_.id_ == 121)
                        {
                            this.dialog_ = new SubForm(TYPE_CARD_REPAINT);
                            this.dialog_.card_ = card;
                            return base.Push(this.dialog_);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        cardBox.SetMode(this.value1_, false);
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_SKILL_CHARA)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_SKILL_SELECT && this.dialog_.result_ != -1)
                    {
                        this.fighter_ = this.dialog_.fighter_;
                        this.skill_ = this.dialog_.skill_;
                        this.parts_ = this.dialog_.parts_;
                        this.battleTarget_ = this.dialog_.battleTarget_;
                        return this.Pop(this.dialog_.result_);
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.fighters_[this.select_] != null)
                    {
                        this.dialog_ = new SubForm(TYPE_SKILL_SELECT);
                        this.dialog_.fighter_ = this.fighters_[this.select_];
                        return base.Push(this.dialog_);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_ESCAPE_SELECT)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        java.util.Vector escapeList = new java.util.Vector();
                        if (this.dialog_.arg1_ == 1)
                        {
                            for (int i = 0; i < this.fighters_.Length; i++)
                            {
                                if (this.fighters_[i] != null)
                                {
                                    escapeList.AddElement(this.fighters_[i]);
                                }
                            }
                        }
                        else
                        {
                            escapeList.AddElement(this.fighters_[this.select_]);
                        }
                        this.fighters_ = new Fighter[escapeList.Size()];
                        for (int i = 0; i < escapeList.Size(); i++)
                        {
                            this.fighters_[i] = (Fighter)escapeList.ElementAt(i);
                        }
                        return this.Pop(1);
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.fighters_.Length) % this.fighters_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    int fighterCount = 0;
                    for (int i = 0; i < this.fighters_.Length; i++)
                    {
                        if (this.fighters_[i] != null)
                        {
                            fighterCount++;
                        }
                    }
                    if (this.fighters_[this.select_] != null)
                    {
                        if (fighterCount == 1)
                        {
                            if (this.apdat_.field_.quest_ != null)
                            {
                                this.dialog_ = MakeDialog(MyFormBase.LT("依頼を破棄して、\n退却します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                            }
                            else
                            {
                                this.dialog_ = MakeDialog(MyFormBase.LT("探検を中止して、\n退却します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                            }
                            this.dialog_.arg1_ = 1;
                            return base.Push(this.dialog_);
                        }
                        return this.Push(MyFormBase.LT("<co=60,100,200><0></co>を\n帰還させます", this.fighters_[this.select_].GetNameP()), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                    }
                }
                else
                {
                    if (this.apdat_.IsPushSoftLabel(31))
                    {
                        if (this.apdat_.field_.quest_ != null)
                        {
                            this.dialog_ = MakeDialog(MyFormBase.LT("依頼を破棄して、\n退却します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                        else
                        {
                            this.dialog_ = MakeDialog(MyFormBase.LT("探検を中止して、\n退却します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                        this.dialog_.arg1_ = 1;
                        return base.Push(this.dialog_);
                    }
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_CREATE_PC || this.type_ == TYPE_CREATE_PUPIL)
            {
                bool decide = false;
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        decide = true;
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (!decide)
                {
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                    {
                        this.select_ = (this.select_ - 1 + this.clist1_[this.page_].Length) % this.clist1_[this.page_].Length;
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                    {
                        this.select_ = (this.select_ + 1 + this.clist1_[this.page_].Length) % this.clist1_[this.page_].Length;
                    }
                    int[] item = this.clist1_[this.page_][this.select_];
                    int itemType = item[0];
                    if (this.page_ == 1 && itemType == 5)
                    {
                        this.frame2_++;
                    }
                    else
                    {
                        this.frame2_ = 0;
                    }
                    this.formMan_.DrawAllForms();
                    if (itemType == 1)
                    {
                        int[] genders = this.qlist1_[0];
                        int oldGender = item[1];
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                        {
                            item[1] = (item[1] - 1 + genders.Length) % genders.Length;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                        {
                            item[1] = (item[1] + 1 + genders.Length) % genders.Length;
                        }
                        if (oldGender != item[1])
                        {
                            this.chara_.gender_ = item[1];
                            java.util.Vector heads = new java.util.Vector();
                            for (int i = 0; i < data.Character.PC_HEADS[this.chara_.gender_].Length; i++)
                            {
                                heads.AddElement(new JInteger(data.Character.PC_HEADS[this.chara_.gender_][i]));
                            }
                            this.qlist1_[1] = main.Util.IntegerVectorToIntAry(heads);
                            this.clist1_[this.page_][this.select_ + 1][1] = this.list5_[this.chara_.gender_];
                            if (java.lang.StringEx.Length(this.chara_.name_) > 0 && CREATEPC_DEFAULT_NAMES[oldGender][0].Equals(this.chara_.name_))
                            {
                                this.chara_.name_ = CREATEPC_DEFAULT_NAMES[this.chara_.gender_][0];
                                this.chara_.omit_ = CREATEPC_DEFAULT_NAMES[this.chara_.gender_][1];
                            }
                        }
                    }
                    else if (itemType == 2)
                    {
                        int[] heads2 = this.qlist1_[1];
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                        {
                            item[1] = (item[1] - 1 + heads2.Length) % heads2.Length;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                        {
                            item[1] = (item[1] + 1 + heads2.Length) % heads2.Length;
                        }
                        this.list5_[this.chara_.gender_] = item[1];
                    }
                    else if (itemType == 3)
                    {
                        int[] jobs = this.qlist1_[2];
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                        {
                            item[1] = (item[1] - 1 + jobs.Length) % jobs.Length;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                        {
                            item[1] = (item[1] + 1 + jobs.Length) % jobs.Length;
                        }
                    }
                    else if (itemType == 4)
                    {
                        int step = 1;
                        int status = item[1];
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT) && item[2] > 0)
                        {
                            step = main.AppData.ClampMax(step, item[2]);
                            item[2] -= step;
                            this.value1_ += step;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT) && this.value1_ > 0 && this.chara_.status_[status] + item[2] < 50)
                        {
                            int addPoint = main.AppData.ClampMax(step, this.value1_);
                            addPoint = main.AppData.ClampMax(addPoint, 50 - (this.chara_.status_[status] + item[2]));
                            item[2] += addPoint;
                            this.value1_ -= addPoint;
                        }
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        if (itemType == 0)
                        {
                            panel.MainPanel namePanel = new panel.MainPanel((this.type_ == TYPE_CREATE_PC) ? MyFormBase.LT("リーダーの名前(全角６文字)") : MyFormBase.LT("弟子の名前(全角６文字)"), this.chara_.name_, 12);
                            namePanel.Show(this.canvas_, new dalviren.panel.MainPanel.OnFinishMethod((string name) =>
                            {
                                if (name != null && !this.chara_.name_.Equals(name))
                                {
                                    this.chara_.name_ = name;
                                    string omit = string.Empty;
                                    int length = 0;
                                    int maxLength = 0;
                                    for (int i = 0; i < java.lang.StringEx.Length(name); i++)
                                    {
                                        char ch = java.lang.StringEx.CharAt(name, i);
                                        int charLength = main.Util.GetStringLength(JString.ValueOf(ch));
                                        if (i == 0)
                                        {
                                            if (MyFormBase.Jp())
                                            {
                                                if (charLength == 1)
                                                {
                                                    maxLength = 5;
                                                }
                                                else
                                                {
                                                    maxLength = 4;
                                                }
                                            }
                                            else
                                            {
                                                maxLength = 8;
                                            }
                                        }
                                        length += charLength;
                                        if (length > maxLength)
                                        {
                                            break;
                                        }
                                        omit += JString.ValueOf(ch);
                                    }
                                    if (!MyFormBase.Jp())
                                    {
                                        omit = omit.Split(new char[1] { ' ' })[0];
                                    }
                                    this.chara_.omit_ = omit;
                                }
                            }));
                            return true;
                        }
                        if (itemType == 6)
                        {
                            int omitLength = 5;
                            if (!MyFormBase.Jp())
                            {
                                omitLength = 8;
                            }
                            panel.MainPanel omitPanel = new panel.MainPanel((this.type_ == TYPE_CREATE_PC) ? MyFormBase.LT("リーダーの略称(全角2.5文字)") : MyFormBase.LT("弟子の略称(全角2.5文字)"), this.chara_.omit_, omitLength);
                            omitPanel.Show(this.canvas_, new dalviren.panel.MainPanel.OnFinishMethod((string name) =>
                            {
                                if (name != null)
                                {
                                    this.chara_.omit_ = name;
                                }
                            }));
                            return true;
                        }
                        if (itemType == 7)
                        {
                            this.ResetPcStatus();
                        }
                        else if (itemType == 5)
                        {
                            if (this.page_ == 0)
                            {
                                if (java.lang.StringEx.Length(this.chara_.name_.Trim()) == 0)
                                {
                                    return this.Push(MyFormBase.LT("名前を入力してください"));
                                }
                                if (java.lang.StringEx.Length(this.chara_.omit_.Trim()) == 0)
                                {
                                    return this.Push(MyFormBase.LT("略称を入力してください"));
                                }
                                this.page_++;
                                this.select_ = 0;
                            }
                            else
                            {
                                if (this.value1_ > 0)
                                {
                                    return this.Push(MyFormBase.LT("まだ割り振れますが\n完了しますか？"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE), 1);
                                }
                                decide = true;
                            }
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        if (this.page_ == 0)
                        {
                            return base.Pop();
                        }
                        this.page_--;
                        this.select_ = 5;
                    }
                    else if (this.apdat_.IsPushSoftLabel(32))
                    {
                        if (this.page_ == 0)
                        {
                            this.ResetRandomChara(this.chara_, false);
                            java.util.Vector heads3 = new java.util.Vector();
                            for (int i = 0; i < data.Character.PC_HEADS[this.chara_.gender_].Length; i++)
                            {
                                heads3.AddElement(new JInteger(data.Character.PC_HEADS[this.chara_.gender_][i]));
                            }
                            this.qlist1_[1] = main.Util.IntegerVectorToIntAry(heads3);
                            this.clist1_[0][2][1] = this.chara_.gender_;
                            int headIndex = main.Util.Search(this.qlist1_[1], this.chara_.head_, 0, -1);
                            if (headIndex != -1)
                            {
                                this.clist1_[0][3][1] = headIndex;
                            }
                            this.clist1_[0][4][1] = main.Util.Search(this.qlist1_[2], this.chara_.job_, 0, -1);
                        }
                        else
                        {
                            this.ResetPcStatus();
                        }
                    }
                }
                if (decide)
                {
                    for (int i = 0; i < this.chara_.jobRank_.Length; i++)
                    {
                        this.chara_.jobRank_[i] = 0;
                    }
                    for (int i = 0; i < this.chara_.skillLevel_.Length; i++)
                    {
                        this.chara_.skillLevel_[i] = 0;
                    }
                    for (int i = 0; i < this.chara_.skillLevelMax_.Length; i++)
                    {
                        this.chara_.skillLevelMax_[i] = 0;
                    }
                    for (int i = 0; i < this.chara_.equipSkill_.Length; i++)
                    {
                        this.chara_.equipSkill_[i] = -1;
                    }
                    this.chara_.gender_ = this.qlist1_[0][this.clist1_[0][2][1]];
                    this.chara_.head_ = this.qlist1_[1][this.clist1_[0][3][1]];
                    this.chara_.job_ = this.qlist1_[2][this.clist1_[0][4][1]];
                    for (int i = 0; i < this.clist1_.Length; i++)
                    {
                        for (int j = 0; j < this.clist1_[i].Length; j++)
                        {
                            if (this.clist1_[i][j][0] == 4)
                            {
                                this.chara_.status_[this.clist1_[i][j][1]] += (short)this.clist1_[i][j][2];
                            }
                        }
                    }
                    this.chara_.ChangeJob(this.chara_.job_, false);
                    return this.Pop(1);
                }
            }
            else if (this.type_ == TYPE_EMPLOY || this.type_ == TYPE_CONTRACT_CONTINUE)
            {
                if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
                {
                    this.frame_ = 17;
                }
                if (this.frame_ >= 17)
                {
                    this.apdat_.resCom_.seb[42].Frame();
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                    {
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_RANKUP)
            {
                if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
                {
                    this.frame_ = 17;
                }
                if (this.frame_ >= 17)
                {
                    this.apdat_.resCom_.seb[42].Frame();
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                    {
                        if (this.mode_ == 0)
                        {
                            this.mode_++;
                            this.formMan_.DrawAllForms();
                        }
                        else
                        {
                            this.apdat_.StartUpdateGuildRankOrTechnology();
                            if (!this.apdat_.CheckAlreadyEvent(369))
                            {
                                this.apdat_.ExecEvent(369);
                            }
                            this.apdat_.save_.ints[25] = (SecureInt)this.apdat_.GetStaminaMax(this.value2_);
                            this.apdat_.save_.lngs[3] = (SecureLong)main.AppData.GetTimeMillis();
                            this.formMan_.DrawAllForms();
                            return base.Pop();
                        }
                    }
                }
            }
            else if (this.type_ == TYPE_TRAINING)
            {
                this.chara_.UpdateEnergy();
                if (this.mode_ == 0)
                {
                    int pageMax = (this.list1_.Length + 5 - 1) / 5;
                    int selectMax = 5;
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        this.page_ = (this.page_ - 1 + pageMax) % pageMax;
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.page_ = (this.page_ + 1 + pageMax) % pageMax;
                    }
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                    {
                        this.select_ = (this.select_ - 1 + selectMax) % selectMax;
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                    {
                        this.select_ = (this.select_ + 1 + selectMax) % selectMax;
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        int index = this.page_ * 5 + this.select_;
                        if (index < this.list1_.Length)
                        {
                            if (this.list1_[index] == -1)
                            {
                                SubForm auraForm = new SubForm(TYPE_ACQUIRE_SKILL);
                                auraForm.chara_ = this.chara_;
                                return base.Push(auraForm);
                            }
                            data.TrainingData training = this.apdat_.trainingData_[this.list1_[index]];
                            if (!this.apdat_.CheckMoney(training.cost_))
                            {
                                return this.Push(MyFormBase.LT("お金が足りません"));
                            }
                            if (this.chara_.energy_ - training.energy_ < 0)
                            {
                                if (this.apdat_.Check(4L))
                                {
                                    this.apdat_.save_.ints[6] = (SecureInt)0;
                                }
                                else
                                {
                                    this.apdat_.save_.ints[6] = (SecureInt)5;
                                }
                                this.apdat_.ExecEvent(392);
                                return true;
                            }
                            if (training.cost_ > 0)
                            {
                                this.apdat_.SubMoney((long)training.cost_, 4);
                                this.formMan_.DrawAllForms();
                            }
                            this.chara_.energy_ = main.AppData.ClampMin(this.chara_.energy_ - training.energy_, 0);
                            this.training_ = training;
                            this.mode_ = 1;
                            this.frame_ = 0;
                            this.frame2_ = 0;
                            if (this.training_.cost_ < 0)
                            {
                                this.apdat_.eventNum_[276] = 1;
                            }
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                    if (this.mode_ == 1)
                    {
                        bool bigChance = false;
                        if (this.training_.cost_ > 0)
                        {
                            if ((int)this.apdat_.save_.ints[33] == 2)
                            {
                                bigChance = true;
                            }
                            int missCount = (int)this.apdat_.save_.ints[34];
                            int bigRate = 0;
                            if (missCount >= 5)
                            {
                                bigRate = 50;
                            }
                            else if (missCount >= 4)
                            {
                                bigRate = 40;
                            }
                            else if (missCount >= 3)
                            {
                                bigRate = 30;
                            }
                            else if (missCount >= 2)
                            {
                                bigRate = 20;
                            }
                            if (main.Util.Random(100) < bigRate)
                            {
                                bigChance = true;
                            }
                        }
                        if (this.chara_.auraLevel_ != -1)
                        {
                            bigChance = false;
                            this.chara_.UseAura(0);
                        }
                        bool bigSuccess = false;
                        this.list2_ = new int[8];
                        for (int e = 0; e < this.training_.effect_.Length; e++)
                        {
                            if (this.training_.effect_[e][0] == 0)
                            {
                                continue;
                            }
                            int status = data.TrainingData.EFFIDSTATUS[e];
                            int[] effect = this.training_.effect_[e];
                            int limit = effect[1];
                            int current = this.chara_.trainingStatus_[status];
                            if (this.chara_.useAuraType_ == 0)
                            {
                                limit = limit * data.Character.AURAPARAM[this.chara_.useAuraLevel_][1] / 100;
                            }
                            int up = effect[0];
                            if (up <= 3)
                            {
                                up += main.Util.Random(2);
                            }
                            else if (up <= 8)
                            {
                                up += main.Util.Random(up / 2);
                            }
                            else
                            {
                                up += main.Util.Random(up / 4);
                            }
                            if (this.chara_.useAuraType_ == 0 && up > 0)
                            {
                                up = up * data.Character.AURAPARAM[this.chara_.useAuraLevel_][0] / 100 + main.Util.Random(2);
                            }
                            int baseUp = up;
                            int rate = current * 100 / limit;
                            if (rate >= 100)
                            {
                                up = 0;
                            }
                            if (rate >= 75)
                            {
                                up /= 2;
                            }
                            else if (rate >= 50 && main.Util.Random(2) == 0)
                            {
                                up /= 2;
                            }
                            if (baseUp == up && up >= 2 && bigChance)
                            {
                                bigSuccess = true;
                            }
                            this.list2_[status] = up;
                            if (this.chara_.useAuraType_ == 0 && up > 0 && up > effect[0])
                            {
                                this.trainingBigBonus_ = true;
                            }
                        }
                        if (bigSuccess)
                        {
                            for (int i = 0; i < this.list2_.Length; i++)
                            {
                                if (this.list2_[i] > 0)
                                {
                                    this.list2_[i] *= 2;
                                }
                            }
                            this.apdat_.save_.ints[34] = (SecureInt)0;
                            this.trainingBigBonus_ = true;
                        }
                        else
                        {
                            this.apdat_.save_.ints[34]++;
                        }
                        this.value3_ = 0;
                        if (this.training_.cost_ < 0)
                        {
                            this.value3_ = -this.training_.cost_;
                            if (this.chara_.useAuraType_ == 0)
                            {
                                this.value3_ = this.value3_ * data.Character.AURAPARAM[this.chara_.useAuraLevel_][2] / 100;
                            }
                        }
                        this.list3_ = new int[8];
                        short[] backupStatus = main.Util.ArrayCopy(this.chara_.trainingStatus_);
                        for (int i = 0; i < 8; i++)
                        {
                            this.list3_[i] = this.chara_.GetStatus(i);
                        }
                        for (int i = 0; i < this.list2_.Length; i++)
                        {
                            this.chara_.trainingStatus_[i] += (short)this.list2_[i];
                        }
                        for (int i = 0; i < this.list3_.Length; i++)
                        {
                            this.list3_[i] = this.chara_.GetStatus(i) - this.list3_[i];
                        }
                        JSystem.Arraycopy((object)backupStatus, 0, (object)this.chara_.trainingStatus_, 0, backupStatus.Length);
                        this.value2_ = 0;
                        for (int i = 0; i < this.list2_.Length; i++)
                        {
                            if (this.list2_[i] != 0)
                            {
                                this.value2_++;
                            }
                        }
                        if (this.training_.cost_ > 0)
                        {
                            this.apdat_.save_.ints[33] = (SecureInt)main.AppData.ClampMax((int)this.apdat_.save_.ints[33] + 1, 2147483646);
                        }
                    }
                }
                else
                {
                    this.frame_++;
                    int endFrame = 58;
                    if (this.training_.animation_ == 2)
                    {
                        endFrame += 40;
                    }
                    if (this.mode_ == 1 && this.frame_ >= endFrame)
                    {
                        this.mode_ = 2;
                        this.frame_ = 5;
                        if (this.training_.cost_ < 0)
                        {
                            this.frame_ = 52;
                        }
                        else if (this.value2_ == 0)
                        {
                            this.frame_ = 52;
                        }
                        if (this.chara_.useAuraType_ == 0)
                        {
                            this.chara_.useAuraType_ = -1;
                        }
                    }
                    if (this.mode_ == 1 && this.frame_ == 34 && this.chara_.useAuraType_ == 0)
                    {
                        this.chara_.useAuraType_ = -1;
                    }
                    endFrame = 43;
                    if (this.mode_ == 1)
                    {
                        if (this.training_.animation_ == 2)
                        {
                            endFrame += 40;
                        }
                        if (this.frame_ == endFrame)
                        {
                            if (this.training_.cost_ < 0)
                            {
                                this.apdat_.AddReport(0, 4, this.value3_);
                                this.apdat_.AddMoney((long)this.value3_);
                                this.formMan_.DrawAllForms();
                            }
                            short[] backupStatus2 = main.Util.ArrayCopy(this.chara_.trainingStatus_);
                            for (int i = 0; i < this.list2_.Length; i++)
                            {
                                this.chara_.trainingStatus_[i] += (short)this.list2_[i];
                            }
                            this.apdat_.TrialCountUp(4);
                            this.apdat_.AutoSave();
                            System.Array.Copy(backupStatus2, this.chara_.trainingStatus_, backupStatus2.Length);
                        }
                    }
                    if (this.mode_ == 2 && this.frame_ == 13)
                    {
                        if (this.value2_ > 0 || this.training_.cost_ < 0)
                        {
                            this.apdat_.PlaySe(6);
                        }
                    }
                    if (this.mode_ == 2 && 69 < this.frame_)
                    {
                        this.switch1_ = true;
                    }
                    if (this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        for (int i = 0; i < this.list2_.Length; i++)
                        {
                            this.chara_.trainingStatus_[i] += (short)this.list2_[i];
                        }
                        this.mode_ = 0;
                        this.frame_ = 0;
                        this.trainingBigBonus_ = false;
                        this.switch1_ = false;
                        this.apdat_.AutoSave();
                    }
                }
            }
            else if (this.type_ == TYPE_NEW_FIELD)
            {
                this.frame2_++;
                if (this.mode_ == 0)
                {
                    if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
                    {
                        if (this.frame_ < 17)
                        {
                            this.frame_ = 17;
                        }
                        if (this.frame2_ < 17)
                        {
                            this.frame2_ = 17;
                        }
                    }
                    this.apdat_.PlayBgm(19);
                    if (this.frame2_ >= 17)
                    {
                        this.switch1_ = true;
                    }
                    bool close = this.apdat_.IsPushSoftLabel(3);
                    if (this.switch1_)
                    {
                        this.apdat_.resCom_.seb[42].Frame();
                        if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                        {
                            close = true;
                        }
                    }
                    if (close)
                    {
                        if (this.area_.state_ == 0)
                        {
                            this.area_.Find(true);
                        }
                        this.mode_ = 1;
                        this.frame2_ = 0;
                        this.switch1_ = false;
                    }
                }
                else if (this.frame2_ > 5)
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_IMPROVE_CONFIRM || this.type_ == TYPE_REINFORCE_CONFIRM || this.type_ == TYPE_ANALYZE_CONFIRM || this.type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        int medal = this.value3_;
                        if (this.value1_ > 0)
                        {
                            this.apdat_.SubMoney((long)this.value1_);
                        }
                        if (medal > 0)
                        {
                            main.Counter.CountUp(main.Counter.Type.Speed, medal, null);
                            this.apdat_.SubMedal(medal, 4, new int[0]);
                        }
                        LaboTask task = this.floor_.laboTask_;
                        long totalTime = task.GetTotalTime(this.value3_);
                        if (this.type_ == TYPE_IMPROVE_CONFIRM)
                        {
                            for (int i = 0; i < this.ary1_.Size(); i++)
                            {
                                if (this.airplane_.parts_[0][i] != null)
                                {
                                    this.apdat_.AddStockParts(this.airplane_.parts_[0][i]);
                                }
                                game.Parts newParts = (game.Parts)this.ary1_.ElementAt(i);
                                if (newParts != null)
                                {
                                    this.apdat_.SubStockParts(newParts);
                                }
                                this.airplane_.parts_[0][i] = newParts;
                            }
                            task.medal_ = this.value3_;
                            task.Start();
                            if (totalTime <= 0L)
                            {
                                this.LaboTaskFinish(this.floor_);
                            }
                            else
                            {
                                this.apdat_.PlaySe(24);
                                this.apdat_.AddPopupMessage(3, MyFormBase.LT("<co=0,0,255><0></co>のｶｽﾀﾏｲｽﾞ開始", this.airplane_.GetName()));
                            }
                        }
                        else if (this.type_ == TYPE_REINFORCE_CONFIRM)
                        {
                            task.medal_ = this.value3_;
                            task.Start();
                            if (totalTime <= 0L)
                            {
                                this.LaboTaskFinish(this.floor_);
                            }
                            else
                            {
                                this.apdat_.PlaySe(24);
                                this.apdat_.AddPopupMessage(3, MyFormBase.LT("<co=0,0,255><0></co>の改良開始", (this.airplane_ != null) ? this.airplane_.GetName() : this.parts_.GetName()));
                            }
                        }
                        else if (this.type_ == TYPE_ANALYZE_CONFIRM)
                        {
                            task.medal_ = this.value3_;
                            task.Start();
                            if (totalTime <= 0L)
                            {
                                this.LaboTaskFinish(this.floor_);
                            }
                            else
                            {
                                int itemCount = 0;
                                for (int i = 0; i < this.list1_.Length; i++)
                                {
                                    if (this.list1_[i] != -1)
                                    {
                                        itemCount++;
                                    }
                                }
                                this.apdat_.PlaySe(24);
                                this.apdat_.AddPopupMessage(4, MyFormBase.LT("", (long)itemCount));
                            }
                        }
                        else if (this.type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM)
                        {
                            task.medal_ = this.value3_;
                            task.Start();
                            data.TechnologyData technology = (data.TechnologyData)this.object_;
                            if (totalTime <= 0L)
                            {
                                this.LaboTaskFinish(this.floor_);
                            }
                            else
                            {
                                this.apdat_.PlaySe(24);
                                this.apdat_.AddPopupMessage(4, MyFormBase.LT("<co=0,0,255><0></co>を進化させるのじゃ", technology.name_));
                            }
                        }
                        return this.Pop(1);
                    }
                    this.dialog_ = (SubForm)null;
                }
                int speed5 = 0;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    speed5 = 1;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    speed5 = -1;
                }
                if (speed5 == 0)
                {
                    this.pressFrame_ = 0;
                }
                else
                {
                    this.pressFrame_++;
                    if (this.pressFrame_ > 60)
                    {
                        speed5 *= 5;
                    }
                    else if (this.pressFrame_ > 10)
                    {
                        speed5 *= 2;
                    }
                }
                if (speed5 != 0)
                {
                    this.value3_ = main.AppData.ClampMin(this.value3_ + speed5, 0);
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return base.Push(this.dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("作業を開始します"), this.value3_, -1));
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    this.floor_.laboTask_.workData_.RemoveAllElements();
                    this.floor_.laboTask_.Stop();
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_IMPROVE_FINISH)
            {
                this.frame_++;
                for (int i = 0; i < this.ary1_.Size(); i++)
                {
                    int[] effect = (int[])this.ary1_.ElementAt(i);
                    effect[2]++;
                    if (effect[2] >= 20)
                    {
                        this.ary1_.RemoveElementAt(i);
                    }
                }
                bool skip = false;
                if (this.mode_ == 0 || this.mode_ == 1)
                {
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        skip = true;
                    }
                }
                if (this.mode_ == 0)
                {
                    if (this.frame_ >= 10 || skip)
                    {
                        this.mode_ = 1;
                        this.frame_ = 0;
                    }
                }
                if (this.mode_ == 1)
                {
                    for (int i = 0; i < this.qlist1_.Length; i++)
                    {
                        if (this.qlist1_[i][3] == 0)
                        {
                            continue;
                        }
                        this.qlist1_[i][4]++;
                        int diff = this.qlist1_[i][2] - this.qlist1_[i][0];
                        if (diff == 0)
                        {
                            continue;
                        }
                        if (!skip)
                        {
                            if (i == 0 || i == 1 || i == 2 || i == 4 || i == 5 || i == 6 || i == 7)
                            {
                                if (diff > 0)
                                {
                                    diff = main.AppData.ClampMin(diff / 5, 1);
                                }
                                else if (diff < 0)
                                {
                                    diff = main.AppData.ClampMax(diff / 5, -1);
                                }
                            }
                        }
                        this.qlist1_[i][0] += diff;
                    }
                    if (this.frame_ == 14 || (this.frame_ < 14 && skip))
                    {
                        this.frame_ = 14;
                        game.Parts[][] partsPair = (game.Parts[][])this.object_;
                        for (int length = partsPair[0].Length, i = 0; i < length; i++)
                        {
                            if (partsPair[0][i] == partsPair[1][i])
                            {
                                continue;
                            }
                            if (partsPair[1][i] == null)
                            {
                                this.ary1_.AddElement(new int[3] { i, 0, 0 });
                            }
                        }
                    }
                    if (this.frame_ == 16 || (this.frame_ < 16 && skip))
                    {
                        this.frame_ = 16;
                        game.Parts[][] partsPair2 = (game.Parts[][])this.object_;
                        for (int length = partsPair2[0].Length, i = 0; i < length; i++)
                        {
                            if (partsPair2[0][i] == partsPair2[1][i])
                            {
                                continue;
                            }
                            if (partsPair2[1][i] != null)
                            {
                                this.ary1_.AddElement(new int[3] { i, 1, 0 });
                            }
                        }
                        for (int i = 0; i < this.qlist1_.Length; i++)
                        {
                            this.qlist1_[i][3] = this.qlist1_[i][2] - this.qlist1_[i][1];
                        }
                        JSystem.Arraycopy((object)partsPair2[1], 0, (object)this.airplane_.parts_[0], 0, partsPair2[1].Length);
                    }
                    if (this.frame_ > 25 || skip)
                    {
                        if (this.frame_ <= 25)
                        {
                            this.frame_ = 25;
                        }
                        bool reached = true;
                        for (int i = 0; i < this.qlist1_.Length; i++)
                        {
                            if (this.qlist1_[i][0] != this.qlist1_[i][2])
                            {
                                reached = false;
                            }
                        }
                        if (reached)
                        {
                            this.mode_ = 2;
                            this.frame_ = 0;
                        }
                    }
                }
                else if (this.mode_ == 2 && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    this.floor_.laboTask_.Stop();
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CARD_REPAINT)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.select_ = (this.select_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.select_ = (this.select_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return this.Pop(this.list1_[this.select_]);
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_TOWN_GROWTH)
            {
                this.frame2_++;
                this.frame_++;
                if (this.mode_ == 0)
                {
                    bool full = this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK);
                    int[] menulist = this.qlist1_[this.select_];
                    if (menulist[5] < 100 && full)
                    {
                        menulist[5] = 100;
                    }
                    int draw = 0;
                    if (this.select_ != 0)
                    {
                        draw = 20;
                    }
                    if (menulist[5] >= draw)
                    {
                        int speed = menulist[3];
                        if (speed == 0 && this.frame_ % 2 == 0)
                        {
                            speed = 1;
                        }
                        speed = main.AppData.ClampMax(speed, menulist[1]);
                        if (full || menulist[0] >= 10000)
                        {
                            speed = menulist[1];
                        }
                        menulist[0] = main.AppData.ClampMax(menulist[0] + speed, 10000);
                        menulist[1] -= speed;
                    }
                    menulist[5]++;
                    if (menulist[5] >= 0 && menulist[1] == 0)
                    {
                        this.select_++;
                    }
                    if (this.select_ >= this.qlist1_.Length)
                    {
                        int oldg = this.town_.growth_;
                        int newg = menulist[0];
                        this.town_.growth_ = menulist[0];
                        this.ary1_ = new java.util.Vector();
                        int count = 0;
                        for (int j5 = 0; j5 < this.town_.items_.Length; j5++)
                        {
                            int[] item = this.town_.items_[j5];
                            int oldMax = this.town_.GetItemMax(j5, oldg);
                            int newMax = this.town_.GetItemMax(j5, newg);
                            if (oldMax == newMax)
                            {
                                continue;
                            }
                            bool message = false;
                            if (oldMax == 0)
                            {
                                message = true;
                            }
                            else if (item[1] == 0)
                            {
                                message = true;
                            }
                            if (message)
                            {
                                game.DataPack pack = this.apdat_.UnpackElements(item[0]);
                                this.ary1_.AddElement(pack);
                                count++;
                            }
                        }
                        for (int l5 = 0; l5 < this.ary1_.Size() - 1; l5++)
                        {
                            for (int j6 = this.ary1_.Size() - 1; j6 > l5; j6--)
                            {
                                game.DataPack a = (game.DataPack)this.ary1_.ElementAt(j6 - 1);
                                game.DataPack b = (game.DataPack)this.ary1_.ElementAt(j6);
                                if (a.type_ == 10 && b.type_ == 0)
                                {
                                    main.Util.ArrayChange(this.ary1_, j6 - 1, j6);
                                }
                            }
                        }
                        this.mode_ = 1;
                        this.frame_ = 0;
                        this.frame2_ = 0;
                        this.value1_ = count;
                        this.apdat_.PlaySe(6);
                    }
                }
                else if (this.mode_ == 1)
                {
                    if (this.frame_ >= 9)
                    {
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                }
                else if (this.mode_ == 2 && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_ADV_SPECIAL_BONUS)
            {
                this.frame_++;
                this.formMan_.DrawAllForms();
                if (!this.switch1_ && this.frame_ < 100 && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    this.frame_ = 100;
                }
                if (this.frame_ >= 46)
                {
                    this.switch1_ = true;
                }
                if (this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.data_.type_ == 10)
                    {
                        this.data_.GetItem().AddStock(this.data_.opt_[0]);
                    }
                    else if (this.data_.type_ == 0)
                    {
                        this.apdat_.AddStockParts(this.data_.GetParts());
                    }
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_DECORATION_INFO)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return base.Pop();
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_RATING_UP || this.type_ == TYPE_ENDING)
            {
                for (int j4 = 0; j4 < this.qlist1_.Length; j4++)
                {
                    this.qlist1_[j4][7]++;
                    this.qlist1_[j4][9]++;
                }
                this.frame_++;
                if (this.mode_ == 0)
                {
                    if (this.frame_ >= 20)
                    {
                        this.ary2_.AddElement(new int[4] { 0, -65, 20, -2 });
                        this.ary2_.AddElement(new int[4] { 1, 63, 10, -4 });
                        this.ary2_.AddElement(new int[4] { 2, -33, 44, -6 });
                        this.mode_ = 1;
                        this.frame_ = 0;
                    }
                }
                else if (this.mode_ == 1)
                {
                    if (this.frame_ == 5)
                    {
                        this.CreateConfetti();
                    }
                    if (this.frame_ == 30)
                    {
                        this.switch1_ = true;
                    }
                    if (this.frame_ == 20)
                    {
                        this.apdat_.PlayJingle(4, 20);
                    }
                    if (this.frame_ == 20)
                    {
                        for (int j4 = 0; j4 < this.qlist1_.Length; j4++)
                        {
                            this.qlist1_[j4][5] = 1;
                            if (this.qlist1_[j4][0] == 0)
                            {
                                this.qlist1_[j4][7] = 0;
                            }
                        }
                    }
                    if ((this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK)) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                    {
                        if (this.type_ == TYPE_RATING_UP)
                        {
                            data.TeamRatingData ratingClear = this.apdat_.teamRatingData_[main.AppData.ClampMax((int)this.apdat_.save_.ints[84] + 1, this.apdat_.teamRatingData_.Length - 1)];
                            this.apdat_.ExecuteScript(ratingClear.clearScript_, true, ratingClear.name_, (int[])null, 0);
                            for (int i2 = 0; i2 < ratingClear.prizeItems_.Length; i2++)
                            {
                                int[] prizev = ratingClear.prizeItems_[i2];
                                if (prizev[0] == -1)
                                {
                                    continue;
                                }
                                game.DataPack prize = this.apdat_.UnpackElements(prizev[0]);
                                string name = prize.GetName();
                                if (prizev[1] > 1)
                                {
                                    if (MyFormBase.Jp())
                                    {
                                        if (prize.type_ == 10)
                                        {
                                            name = name + " " + prize.GetItem().GetNumText(prizev[1]);
                                        }
                                        else
                                        {
                                            name += MyFormBase.LT(" 個");
                                        }
                                    }
                                    else if (prize.type_ == 10)
                                    {
                                        name += prize.GetItem().GetNumText(prizev[1]);
                                    }
                                }
                                this.apdat_.AddPopupScriptBuffer(-1, new int[3] { 27, prizev[0], prizev[1] }, 9, MyFormBase.LT("", name), -1, 1);
                            }
                            this.apdat_.save_.ints[84]++;
                        }
                        else if (this.type_ == TYPE_ENDING)
                        {
                            this.apdat_.ExecEvent(482);
                            this.apdat_.Off(137438953472L);
                        }
                        return base.Pop();
                    }
                }
                for (int k13 = this.ary2_.Size() - 1; k13 >= 0; k13--)
                {
                    int[] effect = (int[])this.ary2_.ElementAt(k13);
                    effect[3]++;
                    if (effect[3] == 0)
                    {
                        this.apdat_.PlaySe(9);
                    }
                    if (effect[3] / 2 >= this.apdat_.resEffect_.seb[208].GetMaxFrame())
                    {
                        this.ary2_.RemoveElementAt(k13);
                    }
                }
                this.UpdateConfetti();
            }
            else if (this.type_ == TYPE_ACQUIRE_DECORATION)
            {
                int framestep = this.canvas_.CheckKeyState(bririlin.unity.ui.Canvas.KEY_OK) ? 4 : 1;
                for (int fs = 0; fs < framestep; fs++)
                {
                    this.frame_++;
                    for (int j4 = 0; j4 < this.qlist1_.Length; j4++)
                    {
                        this.qlist1_[j4][7]++;
                        this.qlist1_[j4][9]++;
                    }
                    int[] menu5 = this.qlist1_[6];
                    if (menu5[5] == 0)
                    {
                        if (menu5[7] >= 5)
                        {
                            menu5[5] = 1;
                            menu5[7] = 0;
                        }
                    }
                    else if (menu5[5] == 1)
                    {
                        if (menu5[7] < 2)
                        {
                            menu5[2] -= 1;
                        }
                        else
                        {
                            menu5[2] -= 2;
                        }
                        if (menu5[2] < 10)
                        {
                            menu5[5] = 2;
                        }
                    }
                    else if (menu5[5] == 2)
                    {
                        if (menu5[8] <= 0)
                        {
                            menu5[2]--;
                            if (menu5[2] < -2)
                            {
                                menu5[7] = 0;
                                menu5[8] = 5;
                            }
                        }
                        else
                        {
                            menu5[7] = 0;
                            if (--menu5[8] <= 0)
                            {
                                menu5[5] = 3;
                                menu5[2] -= 1;
                            }
                        }
                        if (this.qlist1_[4][5] == 1 && this.apdat_.GetBodyFrame(5, this.qlist1_[4][7]) == 0)
                        {
                            this.qlist1_[4][5] = 0;
                            this.qlist1_[4][7] = 0;
                        }
                    }
                    else if (menu5[5] == 3)
                    {
                        if (menu5[7] == 20)
                        {
                            this.qlist1_[4][10] = this.decoration_.acquireRank_ + 1;
                        }
                        if (menu5[7] > 30)
                        {
                            menu5[5] = 4;
                            menu5[7] = 0;
                        }
                    }
                    else if (menu5[5] == 4)
                    {
                        if (menu5[8] <= 0)
                        {
                            if (menu5[7] >= 4)
                            {
                                menu5[2]++;
                            }
                            if (menu5[7] > 22)
                            {
                                menu5[7] = 0;
                                menu5[8] = 5;
                                for (int j11 = 0; j11 < this.qlist1_.Length; j11++)
                                {
                                    if (j11 != 6 && this.qlist1_[j11][5] == 0)
                                    {
                                        if (j11 == 4 || j11 == 1 || j11 == 2)
                                        {
                                            this.qlist1_[j11][5] = 1;
                                            this.qlist1_[j11][7] = 0;
                                            if (j11 != 4)
                                            {
                                                this.qlist1_[j11][7] = -1;
                                            }
                                        }
                                        else
                                        {
                                            this.qlist1_[j11][5] = 1;
                                            this.qlist1_[j11][7] = main.Util.Random(10);
                                        }
                                    }
                                }
                                this.CreateConfetti();
                                this.apdat_.PlayJingle(4, 20);
                                this.mode_ = 1;
                                this.frame_ = 0;
                            }
                        }
                        else
                        {
                            menu5[7] = 0;
                            if (--menu5[8] <= 0)
                            {
                                menu5[5] = 5;
                                menu5[7] = 0;
                            }
                        }
                    }
                    if (this.mode_ == 1)
                    {
                        if (this.frame_ == 17)
                        {
                            this.switch1_ = true;
                        }
                        if ((this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK)) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                        {
                            this.decoration_.acquireDate_[this.decoration_.acquireRank_] = main.AppData.GetTimeMillis();
                            this.decoration_.acquireRank_++;
                            this.decoration_.acquireOk_ = false;
                            if (this.apdat_.playPointDecoId_ == -1 || this.apdat_.playPointDecoRank_ <= this.decoration_.acquireRank_)
                            {
                                this.apdat_.playPointDecoId_ = this.decoration_.id_;
                                this.apdat_.playPointDecoRank_ = this.decoration_.acquireRank_;
                            }
                            int[] prizevv2 = this.decoration_.prizeItems_[this.decoration_.acquireRank_ - 1];
                            if (prizevv2[0] != -1)
                            {
                                game.DataPack prize2 = this.apdat_.UnpackElements(prizevv2[0]);
                                string name2 = prize2.GetName();
                                if (prizevv2[1] > 1)
                                {
                                    if (prize2.type_ == 10)
                                    {
                                        name2 = name2 + " " + prize2.GetItem().GetNumText(prizevv2[1]);
                                    }
                                    else
                                    {
                                        name2 += MyFormBase.LT(" 個");
                                    }
                                }
                                this.apdat_.AddPopupScriptBuffer(-1, new int[3] { 27, prizevv2[0], prizevv2[1] }, 9, MyFormBase.LT("", name2), -1, 1);
                            }
                            this.decoration_ = (data.DecorationData)null;
                            for (int j4 = 0; j4 < this.apdat_.decorationData_.Length; j4++)
                            {
                                data.DecorationData deco = this.apdat_.decorationData_[j4];
                                if (deco != null)
                                {
                                    deco.UpdateAcquireTerms();
                                    if (deco.acquireOk_)
                                    {
                                        this.decoration_ = deco;
                                        break;
                                    }
                                }
                            }
                            if (this.decoration_ != null)
                            {
                                this.page_++;
                                this.mode_ = 2;
                                this.frame_ = 0;
                                this.switch1_ = false;
                            }
                            else
                            {
                                if (this.arg1_ == 1)
                                {
                                    SubForm teamForm = new SubForm(TYPE_TEAM_INFO);
                                    teamForm.page_ = 2;
                                    base.Push(teamForm);
                                }
                                return base.Pop();
                            }
                        }
                    }
                    else if (this.mode_ == 2 && this.frame_ == 10)
                    {
                        this.mode_ = 0;
                        this.frame_ = 0;
                        this.qlist1_[6][5] = 2;
                        this.qlist1_[6][7] = 0;
                    }
                    this.UpdateConfetti();
                }
            }
            else if (this.type_ == TYPE_BELL_EXEC)
            {
                if (this.frame_ == 20)
                {
                    this.apdat_.PlaySe(24);
                }
                if (this.switch1_)
                {
                    this.apdat_.resCom_.seb[42].Frame();
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        this.apdat_.save_.ints[85]++;
                        this.apdat_.save_.ints[86]++;
                        int hit2 = ((int)this.apdat_.save_.ints[24] - 1) * 5;
                        if (hit2 > 40)
                        {
                            hit2 = 40 + (hit2 - 40) / 2;
                        }
                        if (hit2 > 100)
                        {
                            hit2 = 100 + (hit2 - 100) / 2;
                        }
                        if (hit2 > 150)
                        {
                            hit2 = 150 + (hit2 - 150) / 2;
                        }
                        int ratio = (int)this.apdat_.save_.ints[85] * 45 - (40 + hit2);
                        if (main.Util.Random(100) < ratio)
                        {
                            this.apdat_.ExecEvent(332);
                            this.apdat_.SetGuestChara(-1, true);
                            this.apdat_.save_.ints[136] = (SecureInt)1;
                            this.apdat_.save_.lngs[27] = (SecureLong)main.AppData.GetTimeMillis();
                            return this.Pop(1);
                        }
                        return base.Pop();
                    }
                }
                else if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    this.frame_ = 200;
                    this.switch1_ = true;
                }
            }
            else if (this.type_ == TYPE_DEBUG_TIMEADVANCE)
            {
                this.frame_++;
                if (this.mode_ == 0)
                {
                    if (this.frame_ > 4)
                    {
                        this.mode_ = 1;
                    }
                    this.formMan_.DrawAllForms();
                }
                else
                {
                    int revise = 6;
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.value1_ += revise;
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        this.value1_ = main.AppData.ClampMin(this.value1_ - revise, 0);
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        return this.Pop(1);
                    }
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_MINSTREL)
            {
                this.frame_++;
                bool dest2 = !this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK);
                if (this.mode_ == 0 && (this.frame_ > 10 || dest2))
                {
                    this.mode_ = 1;
                    this.frame_ = 0;
                }
                if (this.mode_ == 1)
                {
                    bool whole = true;
                    for (int i10 = 0; i10 < this.qlistL1_.Length; i10++)
                    {
                        long speed = main.AppData.ClampMax(this.qlistL1_[i10][3], this.qlistL1_[i10][2]);
                        if (this.qlistL1_[i10][2] > 0L)
                        {
                            speed = main.AppData.ClampMax(speed, main.AppData.ClampMin(this.qlistL1_[i10][2] / 5L, 1L));
                        }
                        if (dest2)
                        {
                            speed = this.qlistL1_[i10][2];
                        }
                        this.qlistL1_[i10][1] += speed;
                        this.qlistL1_[i10][2] -= speed;
                        this.valueL2_ += speed;
                        if (this.qlistL1_[i10][2] > 0L)
                        {
                            whole = false;
                        }
                    }
                    if (whole)
                    {
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                }
                if (this.mode_ == 2)
                {
                    if (this.frame_ < 20 && dest2)
                    {
                        this.frame_ = 20;
                    }
                    if (this.frame_ >= 20)
                    {
                        this.switch1_ = true;
                        if (!this.apdat_.CheckAlreadyEvent(387))
                        {
                            this.apdat_.ExecEvent(387, MyFormBase.Comma(this.valueL1_));
                        }
                    }
                    if (this.switch1_)
                    {
                        int menumax = 2;
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                        {
                            this.select_ = (this.select_ - 1 + menumax) % menumax;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                        {
                            this.select_ = (this.select_ + 1 + menumax) % menumax;
                        }
                        if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                        {
                            if (this.select_ == 0)
                            {
                                if ((long)this.apdat_.sysSave_.lngs[0] <= 0L)
                                {
                                    return this.Push(MyFormBase.LT("0Pは登録できません。"));
                                }
                                this.ThreadStart(9, (object[])null);
                                return true;
                            }
                            RankForm form5 = new RankForm();
                            form5.arg_ = new object[1] { new JInteger(1) };
                            return base.Push(form5);
                        }
                    }
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    if (this.switch1_)
                    {
                        this.apdat_.ExecEvent(386);
                    }
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_LOGIN_BONUS)
            {
                if (this.ary1_ != (java.util.Vector)null)
                {
                    for (int j4 = this.ary1_.Size() - 1; j4 >= 0; j4--)
                    {
                        int[] logins = (int[])this.ary1_.ElementAt(j4);
                        logins[2]++;
                        if (logins[2] >= this.apdat_.resCom_.seb[154].GetMaxFrame())
                        {
                            this.ary1_.RemoveElementAt(j4);
                        }
                    }
                }
                if (this.mode_ == 0)
                {
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        this.frame2_ = 21;
                    }
                    this.value2_ = Graph.Easing(0, 255, 20, this.frame2_, 80);
                    this.value3_ = Graph.Easing(0, 100, 20, this.frame2_, 80);
                    if (this.frame2_ > 20)
                    {
                        this.frame2_ = 0;
                        this.mode_ = 1;
                    }
                    this.frame2_ = (this.frame2_ + 1) % int.MaxValue;
                }
                else if (this.mode_ == 1)
                {
                    int count3 = 10;
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        this.value2_ = 0;
                        this.frame2_ = 11;
                        this.frame3_ = count3 + 4;
                    }
                    if (this.frame2_ > 10)
                    {
                        if (this.frame3_ < count3)
                        {
                            for (int k15 = 0; k15 < this.ary2_.Size(); k15++)
                            {
                                game.DataPack bonus = (game.DataPack)this.ary2_.ElementAt(k15);
                                bonus.opt_[0] = Graph.Easing(0, bonus.opt_[1], count3, this.frame3_, 80);
                            }
                        }
                        else
                        {
                            for (int k16 = 0; k16 < this.ary2_.Size(); k16++)
                            {
                                game.DataPack bonus = (game.DataPack)this.ary2_.ElementAt(k16);
                                bonus.opt_[0] = bonus.opt_[1];
                            }
                            if (this.frame3_ > count3 + 3)
                            {
                                int height = 0;
                                this.ary1_ = new java.util.Vector();
                                this.ary1_.AddElement(new int[3] { 92, height + 48, 0 });
                                this.mode_ = 2;
                                this.apdat_.PlaySe(6);
                            }
                        }
                        if (this.frame2_ % 2 == 0)
                        {
                            this.frame3_ = (this.frame3_ + 1) % int.MaxValue;
                        }
                    }
                    this.value2_ -= 20;
                    if (this.value2_ <= 0)
                    {
                        this.value2_ = 0;
                        this.frame2_ = (this.frame2_ + 1) % int.MaxValue;
                    }
                }
                else if (this.mode_ == 2 && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    for (int j4 = 0; j4 < this.ary2_.Size(); j4++)
                    {
                        game.DataPack bonus = (game.DataPack)this.ary2_.ElementAt(j4);
                        data.ItemData medal = bonus.GetItemData();
                        if (medal.id_ == 20)
                        {
                            this.apdat_.AddMedal(bonus.opt_[1], 1, new int[0]);
                        }
                        else
                        {
                            this.apdat_.AddStockItem(bonus.GetItemData().id_, (long)bonus.opt_[1]);
                        }
                    }
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_ESTIMATE_BONUS)
            {
                this.textLay_.Frame();
                this.apdat_.resCom_.seb[42].Frame();
                this.frame_++;
                for (int j4 = 0; j4 < this.ary2_.Size(); j4++)
                {
                    game.DataPack bonus = (game.DataPack)this.ary2_.ElementAt(j4);
                    bonus.opt_[0] = Graph.Easing(0, bonus.opt_[1], 10, this.frame_, 0);
                }
                if (this.frame_ == 10)
                {
                    this.apdat_.PlaySe(6);
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                {
                    if (this.textLay_.IsEnd())
                    {
                        for (int j4 = 0; j4 < this.ary2_.Size(); j4++)
                        {
                            game.DataPack bonus = (game.DataPack)this.ary2_.ElementAt(j4);
                            data.ItemData bonusItem = bonus.GetItemData();
                            if (bonusItem.id_ == 20)
                            {
                                this.apdat_.AddMedal(bonus.opt_[1], 1, new int[0]);
                            }
                            else
                            {
                                this.apdat_.AddStockItem(bonus.GetItemData().id_, (long)bonus.opt_[1]);
                            }
                        }
                        return base.Pop();
                    }
                    this.textLay_.Flush();
                    if (this.frame_ < 10)
                    {
                        this.frame_ = 10;
                    }
                }
            }
            else if (this.type_ == TYPE_LOST_COMMAND_MENU)
            {
                int[] menuResult = this.FrameMenu();
                if (menuResult != null)
                {
                    int form6 = menuResult[0];
                    int menu6 = menuResult[1];
                    if (form6 == 45)
                    {
                        base.Push(new SubForm(TYPE_SALE_PLANE_SELECT));
                    }
                    else if (form6 == 46)
                    {
                        base.Push(new SubForm(this.apdat_.Check(4398046511104L) ? TYPE_MEDAL_SHOP : TYPE_MEDAL_SHOP2));
                    }
                    else if (form6 == 47)
                    {
                        base.Push(new SubForm(TYPE_TRUNK_ROOM));
                    }
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CHARA_COMMAND_MENU)
            {
                int[] menuResult2 = this.FrameMenu();
                if (menuResult2 != null)
                {
                    int form7 = menuResult2[0];
                    int menu7 = menuResult2[1];
                    if (form7 == 44)
                    {
                        if (menu7 == 0)
                        {
                            if (this.chara_.IsMercenary())
                            {
                                return this.Push(MyFormBase.LT("傭兵は転職出来ません"));
                            }
                            int level = this.chara_.GetNextJobLevel();
                            if (level == -1)
                            {
                                return this.Push(MyFormBase.LT("これ以上転職出来ません"));
                            }
                            return this.Push(MyFormBase.LT("<0>レベルで転職出来ます", (long)level));
                        }
                        return this.Pop(44);
                    }
                    if (form7 == 27)
                    {
                        if (menu7 == 0)
                        {
                            return this.Push(MyFormBase.LT("ﾘｰﾀﾞｰは解雇出来ません"));
                        }
                        return this.Pop(27);
                    }
                }
            }
            else if (this.type_ == TYPE_PLANE_SORT_MENU)
            {
                int[] menuResult3 = this.FrameMenu();
                if (menuResult3 != null)
                {
                    int form8 = menuResult3[0];
                    int menu8 = menuResult3[1];
                    int sortType = 0;
                    if (form8 == 28)
                    {
                        sortType = 0;
                    }
                    else if (form8 == 29)
                    {
                        sortType = 1;
                    }
                    else if (form8 == 30)
                    {
                        sortType = 2;
                    }
                    else if (form8 == 31)
                    {
                        sortType = 3;
                    }
                    else if (form8 == 32)
                    {
                        sortType = 4;
                    }
                    else if (form8 == 33)
                    {
                        sortType = 5;
                    }
                    else if (form8 == 34)
                    {
                        sortType = 6;
                    }
                    else if (form8 == 35)
                    {
                        sortType = 7;
                    }
                    int listSize = (this.list1_ != null) ? this.list1_.Length : this.ary1_.Size();
                    for (int i10 = 0; i10 < listSize - 1; i10++)
                    {
                        for (int j6 = listSize - 1; j6 > i10; j6--)
                        {
                            Airplane left = null;
                            Airplane right = null;
                            if (this.list1_ != null)
                            {
                                if (this.list1_[j6 - 1] != -1)
                                {
                                    left = this.GetPlane(this.list1_[j6 - 1]);
                                }
                                if (this.list1_[j6] != -1)
                                {
                                    right = this.GetPlane(this.list1_[j6]);
                                }
                            }
                            else
                            {
                                left = ((game.DataPack)this.ary1_.ElementAt(j6 - 1)).GetPlane();
                                right = ((game.DataPack)this.ary1_.ElementAt(j6)).GetPlane();
                            }
                            if (left == null || right == null)
                            {
                                continue;
                            }
                            int ln = 0;
                            int rn = 0;
                            if (sortType == 0)
                            {
                                ln = left.GetSpeck(0);
                                rn = right.GetSpeck(0);
                            }
                            else if (sortType == 1)
                            {
                                ln = left.GetSpeck(1);
                                rn = right.GetSpeck(1);
                            }
                            else if (sortType == 2)
                            {
                                ln = left.GetSpeck(2);
                                rn = right.GetSpeck(2);
                            }
                            else if (sortType == 3)
                            {
                                ln = left.GetSpeck(3);
                                rn = right.GetSpeck(3);
                            }
                            else if (sortType == 4)
                            {
                                ln = left.GetSpeck(4);
                                rn = right.GetSpeck(4);
                            }
                            else if (sortType == 5)
                            {
                                ln = left.GetSpeck(5);
                                rn = right.GetSpeck(5);
                            }
                            else if (sortType == 6)
                            {
                                ln = left.GetPlaneType();
                                rn = right.GetPlaneType();
                            }
                            else if (sortType == 7)
                            {
                                ln = left.level_;
                                rn = right.level_;
                            }
                            if ((this.list2_[sortType] == 0 && ln < rn) || (this.list2_[sortType] == 1 && ln > rn))
                            {
                                if (this.list1_ != null)
                                {
                                    main.Util.ArrayChange(this.list1_, j6 - 1, j6);
                                }
                                else
                                {
                                    main.Util.ArrayChange(this.ary1_, j6 - 1, j6);
                                }
                                if (this.selectList_ != null)
                                {
                                    main.Util.ArrayChange(this.selectList_, j6 - 1, j6);
                                }
                            }
                        }
                    }
                    for (int j4 = 0; j4 < this.list2_.Length; j4++)
                    {
                        if (j4 == sortType)
                        {
                            this.list2_[j4] = (this.list2_[sortType] + 1) % 2;
                        }
                        else
                        {
                            this.list2_[j4] = 0;
                        }
                    }
                    if (this.list1_ != null)
                    {
                        for (int l5 = 0; l5 < this.apdat_.airplanes_.Size(); l5++)
                        {
                            Airplane ownPlane = (Airplane)this.apdat_.airplanes_.ElementAt(l5);
                            ownPlane.sort_ = -1;
                        }
                        for (int j6 = 0; j6 < this.apdat_.salvageAirplanes_.Size(); j6++)
                        {
                            Airplane salvagePlane = (Airplane)this.apdat_.salvageAirplanes_.ElementAt(j6);
                            salvagePlane.sort_ = -1;
                        }
                        for (int j7 = 0; j7 < this.apdat_.trunkAirplanes_.Size(); j7++)
                        {
                            Airplane trunkPlane = (Airplane)this.apdat_.trunkAirplanes_.ElementAt(j7);
                            trunkPlane.sort_ = -1;
                        }
                        for (int j8 = 0; j8 < this.list1_.Length; j8++)
                        {
                            if (this.list1_[j8] != -1)
                            {
                                Airplane sortedPlane = this.GetPlane(this.list1_[j8]);
                                sortedPlane.sort_ = j8;
                            }
                        }
                    }
                    this.formMan_.DrawAllForms();
                }
                else if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_LEFT) || this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_SE_BOOK)
            {
                this.ScrollControl(this.list1_.Length, 6);
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_ATTRIBUTE_CHART)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_TOWN_INFO)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ != -1)
                    {
                        return this.Pop(this.dialog_.result_);
                    }
                    this.dialog_ = (SubForm)null;
                }
                int menuBack = this.page_;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (menuBack != this.page_)
                {
                    this.scrollValue_ = (this.select_ = 0);
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.scrollValue_ = main.AppData.ClampMin(this.scrollValue_ - 1, 0);
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.scrollValue_ = main.AppData.ClampMax(this.scrollValue_ + 1, ((java.util.Vector)this.aryList_[this.page_]).Size() - 5);
                }
                if (this.scrollValue_ < 0)
                {
                    this.scrollValue_ = 0;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    data.TownData townData = this.apdat_.townData_[this.list1_[this.page_]];
                    this.dialog_ = new SubForm(TYPE_STAGE_SELECT);
                    this.dialog_.area_ = townData.GetField();
                    this.dialog_.page_ = main.Util.Search(this.dialog_.area_.stages_, townData.GetStage().id_, 0, -1);
                    this.dialog_.arg1_ = 1;
                    if (this.dialog_.page_ == -1)
                    {
                        this.dialog_.page_ = 0;
                    }
                    return base.Push(this.dialog_);
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_AIRPLANE_BOOK)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (this.airplane_.modelId_ != this.list1_[this.page_])
                {
                    this.airplane_.Init(this.apdat_.airplaneData_[this.list1_[this.page_]]);
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_EQUIP_ITEM)
            {
                this.ScrollControl(this.ary1_.Size(), 6);
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) && this.select_ < this.ary1_.Size())
                {
                    game.DataPack scoring = (game.DataPack)this.ary1_.ElementAt(this.select_);
                    if (scoring == null)
                    {
                        return this.Pop(-99);
                    }
                    return this.Pop(scoring.GetItem().id_);
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
                if (this.apdat_.IsPushSoftLabel(15))
                {
                    return this.Pop(-99);
                }
            }
            else if (this.type_ == TYPE_INVENTORY_SELECT)
            {
                this.ScrollControl(this.list1_.Length, 6);
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.list1_.Length > 0)
                    {
                        int[] inventory = (int[])this.object_;
                        if (inventory[0] == this.list1_[this.select_])
                        {
                            return base.Pop();
                        }
                        return this.Pop((this.list1_[this.select_] == -1) ? -99 : this.list1_[this.select_]);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_USE_TOOL_SELECT)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_USE_TOOL_CHARA)
                    {
                        this.chara_ = this.dialog_.chara_;
                    }
                    else if (this.dialog_.type_ == TYPE_USE_TOOL && this.dialog_.result_ == 1)
                    {
                        return base.Pop();
                    }
                    this.dialog_ = (SubForm)null;
                }
                this.ScrollControl(this.qlist1_.Length, 5);
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.select_ < this.qlist1_.Length && this.qlist1_[this.select_][1] == -1)
                    {
                        data.ItemData itemData = this.apdat_.itemData_[this.qlist1_[this.select_][0]];
                        if (itemData.GetStock() > 0L)
                        {
                            long min = itemData.GetUseItemTime(0);
                            if (itemData.IsUseCafePilot())
                            {
                                this.dialog_ = new SubForm(TYPE_USE_TOOL_CHARA);
                                this.dialog_.chara_ = this.chara_;
                                this.dialog_.itemData_ = itemData;
                                return base.Push(this.dialog_);
                            }
                            if (min > 0L && (int)this.apdat_.save_.ints[117] != -1)
                            {
                                this.apdat_.ExecEvent(516, this.apdat_.itemData_[(int)this.apdat_.save_.ints[117]].GetName());
                                return true;
                            }
                            this.dialog_ = new SubForm(TYPE_USE_TOOL);
                            this.dialog_.itemData_ = itemData;
                            return base.Push(this.dialog_);
                        }
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_USE_TOOL)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_DIALOG || this.dialog_.type_ == TYPE_DIALOG_MEDAL)
                    {
                        if (this.dialog_.result_ == 0)
                        {
                            if (this.value1_ > 0)
                            {
                                main.Counter.CountUp(main.Counter.Type.Speed, this.value1_, null);
                                this.apdat_.SubMedal(this.value1_, 4, new int[0]);
                            }
                            if (this.itemData_.GetUseItemTime(this.value1_) <= 0L)
                            {
                                this.frame_ = 0;
                                this.mode_ = 1;
                            }
                            else
                            {
                                this.apdat_.save_.ints[117] = (SecureInt)this.itemData_.id_;
                                this.apdat_.save_.lngs[22] = (SecureLong)main.AppData.GetTimeMillis();
                                this.apdat_.save_.lngs[23] = (SecureLong)this.itemData_.GetUseItemTime(this.value1_);
                                this.apdat_.AddPopupMessage(0, MyFormBase.LT("『<co=0,0,200><0></co>』の解除開始", this.itemData_.GetName()));
                                return this.Pop(1);
                            }
                        }
                        this.dialog_ = (SubForm)null;
                    }
                }
                if (this.mode_ == 0)
                {
                    if (this.itemData_.GetUseItemTime(0) > 0L)
                    {
                        int speed2 = 0;
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                        {
                            speed2 = 1;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                        {
                            speed2 = -1;
                        }
                        if (speed2 == 0)
                        {
                            this.pressFrame_ = 0;
                        }
                        else
                        {
                            this.pressFrame_++;
                            if (this.pressFrame_ > 60)
                            {
                                speed2 *= 5;
                            }
                            else if (this.pressFrame_ > 10)
                            {
                                speed2 *= 2;
                            }
                        }
                        if (speed2 != 0)
                        {
                            this.value1_ = main.AppData.ClampMin(this.value1_ + speed2, 0);
                        }
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        if (this.itemData_.GetUseItemTime(0) > 0L)
                        {
                            return base.Push(this.dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("<co=0,0,255><0></co>のロック解除を\n開始します", this.itemData_.GetName()), this.value1_, -1));
                        }
                        this.frame_ = 0;
                        this.mode_ = 1;
                    }
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                }
                else if (this.mode_ == 1)
                {
                    int type = this.itemData_.toolUseEffect_[0];
                    if (type == 8)
                    {
                        if (this.frame_ == 0)
                        {
                            this.itemData_.AddStock(-1L);
                            this.apdat_.save_.ints[117] = (SecureInt)(-1);
                            this.data_ = this.apdat_.MakeCashBoxItem(this.itemData_.toolUseEffect_[1]);
                            this.ary1_ = new java.util.Vector();
                            this.ary1_.Add(this.data_);
                        }
                        int seFrame = this.frame_;
                        seFrame -= 8;
                        if (-2 <= seFrame && seFrame < 20)
                        {
                            if (seFrame == -2 || seFrame == 4)
                            {
                                this.apdat_.PlaySe(30);
                            }
                        }
                        seFrame -= 20;
                        if (-2 <= seFrame)
                        {
                            if (seFrame == -2)
                            {
                                this.apdat_.PlaySe(30);
                            }
                            if (seFrame == 0)
                            {
                                this.apdat_.PlaySe(6);
                            }
                        }
                        if (this.frame_ == 28)
                        {
                            if (this.data_.type_ == 10)
                            {
                                this.data_.GetItem().AddStock(this.data_.opt_[0]);
                                this.data_.GetItem().GetData().new_ = false;
                            }
                            else if (this.data_.type_ == 0)
                            {
                                this.apdat_.AddStockParts(this.data_.GetParts(), true);
                                this.data_.GetParts().GetData().new_ = false;
                            }
                            this.apdat_.AutoSave();
                        }
                    }
                    else if (type == 10)
                    {
                        if (this.frame_ == 10)
                        {
                            this.apdat_.PlaySe(6);
                            this.itemData_.AddStock(-1L);
                        }
                        if (this.frame_ == 10)
                        {
                            this.ary1_ = new java.util.Vector();
                            for (int i2 = 0; i2 < 4; i2++)
                            {
                                data.ItemData ma2 = null;
                                if (main.Util.Random(4) == 0)
                                {
                                    ma2 = this.apdat_.RandomChoiceSeed(false, false);
                                }
                                else
                                {
                                    ma2 = this.apdat_.RandomChoiceEgg(false, false, false);
                                }
                                this.ary1_.Add(new game.DataPack(this.apdat_.GetItem(ma2.id_, 0)).SetOption(1));
                            }
                            this.ary1_.Add(new game.DataPack(this.apdat_.GetItem(808, 0)).SetOption(1));
                            for (int i2 = 0; i2 < this.ary1_.Size(); i2++)
                            {
                                main.Util.ArrayChange(this.ary1_, i2, main.Util.Random(this.ary1_.Size()));
                            }
                            this.ary2_ = new java.util.Vector();
                            for (int i2 = 0; i2 < this.ary1_.Size(); i2++)
                            {
                                int vx3 = -(this.ary1_.Size() - 1) * 3 / 2 + i2 * 3;
                                int vy3 = 8;
                                this.ary2_.Add(new int[6]
                                {
                                0,
                                1500,
                                vx3 * 100,
                                vy3 * 100,
                                -main.Util.Random(4),
                                0
                                });
                            }
                        }
                        if (this.ary2_ != (java.util.Vector)null)
                        {
                            for (int i2 = 0; i2 < this.ary2_.Size(); i2++)
                            {
                                int[] motion = (int[])this.ary2_.ElementAt(i2);
                                if (motion[4] < 0)
                                {
                                    motion[4]++;
                                    continue;
                                }
                                motion[0] += motion[2];
                                motion[1] += motion[3];
                                motion[4]++;
                                if (motion[1] < 0)
                                {
                                    if (motion[5] <= 0)
                                    {
                                        motion[1] = -motion[1] / 4;
                                        motion[2] = motion[2] / 4;
                                        motion[3] = -motion[3] / 4;
                                        motion[5]++;
                                    }
                                    else
                                    {
                                        motion[1] = 0;
                                        motion[2] = 0;
                                        motion[3] = 0;
                                    }
                                }
                                if (motion[1] > 0)
                                {
                                    motion[2] = motion[2] * 80 / 100;
                                    motion[3] -= 200;
                                }
                            }
                        }
                        if (this.frame_ == 30)
                        {
                            for (int j9 = 0; j9 < this.ary1_.Size(); j9++)
                            {
                                game.DataPack reward = (game.DataPack)this.ary1_.ElementAt(j9);
                                if (reward.type_ == 10)
                                {
                                    reward.GetItem().AddStock(reward.opt_[0]);
                                    reward.GetItem().GetData().new_ = false;
                                }
                                else if (reward.type_ == 0)
                                {
                                    this.apdat_.AddStockParts(reward.GetParts(), true);
                                    reward.GetParts().GetData().new_ = false;
                                }
                            }
                            this.apdat_.AutoSave();
                        }
                    }
                    else if (this.frame_ == 10)
                    {
                        this.apdat_.PlaySe(6);
                        this.itemData_.AddStock(-1L);
                        if (this.itemData_.toolUseTime_ != -1)
                        {
                            this.apdat_.AddUsingItem(this.itemData_.id_);
                        }
                    }
                    if (this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        return base.Pop();
                    }
                    this.frame_++;
                }
            }
            else if (this.type_ == TYPE_COMPOSE_MATERIAL)
            {
                game.DataPack material = null;
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        if (this.dialog_.dialogId_ == 1)
                        {
                            int[] puts = (int[])this.object_;
                            material = (game.DataPack)this.ary2_.ElementAt(puts[2]);
                            this.ary1_.SetElementAt(material, puts[1]);
                            material.opt_[0]++;
                            this.apdat_.PlaySe(40);
                            this.ary3_.Add(puts);
                        }
                        else
                        {
                            int needCost = 0;
                            for (int j4 = 0; j4 < this.ary1_.Size(); j4++)
                            {
                                if (this.airplane_ != null)
                                {
                                    needCost += this.airplane_.GetComposeCost((game.DataPack)this.ary1_.ElementAt(j4));
                                }
                                else
                                {
                                    needCost += this.parts_.GetComposeCost((game.DataPack)this.ary1_.ElementAt(j4));
                                }
                            }
                            this.apdat_.SubMoney((long)needCost);
                            SubForm composeForm = new SubForm(TYPE_COMPOSE_EXECUTE);
                            composeForm.airplane_ = this.airplane_;
                            composeForm.parts_ = this.parts_;
                            composeForm.ary1_ = new java.util.Vector();
                            for (int j5 = 0; j5 < this.ary1_.Size(); j5++)
                            {
                                composeForm.ary1_.Add(this.ary1_.ElementAt(j5));
                            }
                            base.Push(composeForm);
                            for (int j9 = 0; j9 < this.ary2_.Size(); j9++)
                            {
                                game.DataPack usedMaterial = (game.DataPack)this.ary2_.ElementAt(j9);
                                if (usedMaterial.opt_[0] <= 0)
                                {
                                    continue;
                                }
                                usedMaterial.opt_[1] -= usedMaterial.opt_[0];
                                usedMaterial.opt_[0] = 0;
                            }
                            this.dialog_ = (SubForm)null;
                            for (int j5 = 0; j5 < this.ary1_.Size(); j5++)
                            {
                                this.ary1_.SetElementAt((object)null, j5);
                            }
                            return true;
                        }
                    }
                    this.dialog_ = (SubForm)null;
                }
                for (int j4 = this.ary3_.Size() - 1; j4 >= 0; j4--)
                {
                    int[] moveEffect = (int[])this.ary3_.ElementAt(j4);
                    if (moveEffect[0] == -1 || moveEffect[0] == 1)
                    {
                        moveEffect[3]++;
                        if (moveEffect[3] >= moveEffect[4])
                        {
                            this.ary3_.RemoveElementAt(j4);
                        }
                    }
                }
                this.ScrollControl(this.ary2_.Size(), 5);
                if (this.value2_ != this.select_)
                {
                    this.value1_ = 0;
                    this.value2_ = this.select_;
                }
                if (this.ary2_.Size() > 0)
                {
                    material = (game.DataPack)this.ary2_.ElementAt(this.select_);
                    bool pressed = false;
                    int direction = 0;
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        pressed = true;
                        if (material.opt_[0] < material.opt_[1] && this.ary1_.Contains((object)null) && (material.opt_[0] == 0 || this.value1_ == 0))
                        {
                            if (!(this.value1_ == 1 && this.ary3_.Size() > 0))
                            {
                                direction = 1;
                                this.value1_ = 0;
                            }
                        }
                        else if (material.opt_[0] > 0 && !(this.value1_ == 0 && this.ary3_.Size() > 0))
                        {
                            direction = -1;
                            this.value1_ = 1;
                        }
                    }
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        direction = 1;
                        this.value1_ = 0;
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        direction = -1;
                        this.value1_ = 0;
                    }
                    int emptyIndex2 = -1;
                    if (direction > 0 && material.opt_[0] < material.opt_[1])
                    {
                        emptyIndex2 = this.ary1_.IndexOf(null);
                        if (emptyIndex2 != -1)
                        {
                            if (material.type_ == 2)
                            {
                                game.Airplane materialPlane = material.GetPlane();
                                bool equipped = false;
                                for (int pt = 0; pt < materialPlane.parts_.Length; pt++)
                                {
                                    for (int pi = 0; pi < materialPlane.parts_[pt].Length; pi++)
                                    {
                                        if (materialPlane.parts_[pt][pi] != null)
                                        {
                                            equipped = true;
                                        }
                                    }
                                }
                                if (equipped)
                                {
                                    this.dialog_ = MakeDialog(MyFormBase.LT("装備中のパーツを外して\n機体を合成に使います"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                                }
                            }
                            else if (material.type_ == 0)
                            {
                                game.Parts materialParts = material.GetParts();
                                bool reinforced = false;
                                for (int slot = 0; slot < materialParts.reinforceSlot_.Length; slot++)
                                {
                                    if (materialParts.reinforceSlot_[slot].itemId_ != -1)
                                    {
                                        reinforced = true;
                                    }
                                }
                                if (reinforced)
                                {
                                    this.dialog_ = MakeDialog(MyFormBase.LT("組み込んだ改良ｱｲﾃﾑは<co=255,0,0>消失</co>します\nよろしいですか？"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                                }
                            }
                            if (this.dialog_ != null)
                            {
                                this.dialog_.dialogId_ = 1;
                                this.object_ = new int[4] { 100, emptyIndex2, this.select_, pressed ? 1 : 0 };
                                return base.Push(this.dialog_);
                            }
                            this.ary1_.SetElementAt((object)material, emptyIndex2);
                            material.opt_[0]++;
                            this.apdat_.PlaySe(40);
                            this.ary3_.Add(new int[4] { 100, emptyIndex2, this.select_, pressed ? 1 : 0 });
                        }
                    }
                    else if (direction < 0 && 0 < material.opt_[0])
                    {
                        for (int slot = 0; slot < this.ary1_.Size(); slot++)
                        {
                            game.DataPack placed = (game.DataPack)this.ary1_.ElementAt(slot);
                            if (placed == null)
                            {
                                continue;
                            }
                            if (material.type_ == 10 && material.GetItem().Equals(placed.GetItem()))
                            {
                                emptyIndex2 = slot;
                            }
                            if (material.type_ == 2 && material.GetPlane() == placed.GetPlane())
                            {
                                emptyIndex2 = slot;
                            }
                            if (material.type_ == 0 && material.GetParts() == placed.GetParts())
                            {
                                emptyIndex2 = slot;
                            }
                        }
                        if (emptyIndex2 != -1)
                        {
                            this.ary1_.SetElementAt(null, emptyIndex2);
                            material.opt_[0]--;
                            this.apdat_.PlaySe(39);
                            this.ary3_.Add(new int[4] { -100, emptyIndex2, this.select_, pressed ? 1 : 0 });
                        }
                    }
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                {
                    int composeCost = 0;
                    for (int j4 = 0; j4 < this.ary1_.Size(); j4++)
                    {
                        if (this.airplane_ != null)
                        {
                            composeCost += this.airplane_.GetComposeCost((game.DataPack)this.ary1_.ElementAt(j4));
                        }
                        else
                        {
                            composeCost += this.parts_.GetComposeCost((game.DataPack)this.ary1_.ElementAt(j4));
                        }
                    }
                    if (composeCost > 0)
                    {
                        if (!this.apdat_.CheckMoney(composeCost))
                        {
                            return this.Push(MyFormBase.LT("費用が不足しています"));
                        }
                        return this.Push(MyFormBase.LT("素材を消費して、\n合成を開始します"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                    }
                }
                else
                {
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                    if (this.apdat_.IsPushSoftLabel(19))
                    {
                        this.mode_ = (this.mode_ + 1) % 2;
                    }
                }
            }
            else if (this.type_ == TYPE_COMPOSE_EXECUTE)
            {
                this.frame_++;
                for (int j4 = this.objMan_.list_.Count - 1; j4 >= 0; j4--)
                {
                    MyObject myObject2 = this.objMan_.list_[j4];
                    myObject2.Update();
                    if (myObject2.type == 4 && myObject2.count >= 20)
                    {
                        myObject2.kill = true;
                    }
                }
                this.objMan_.CheckAndKill();
                if (this.mode_ == 0)
                {
                    if (this.frame_ >= 15)
                    {
                        this.frame_ = 0;
                        this.mode_ = 1;
                        MyObject[] materials = this.objMan_.SearchAll(1);
                        for (int j4 = 0; j4 < materials.Length; j4++)
                        {
                            materials[j4].state = 1;
                            materials[j4].count = j4 * -2;
                        }
                    }
                }
                else if (this.mode_ == 1)
                {
                    bool arrived = true;
                    MyObject[] materials = this.objMan_.SearchAll(1);
                    for (int j4 = 0; j4 < materials.Length; j4++)
                    {
                        if (materials[j4].count < 10)
                        {
                            arrived = false;
                        }
                    }
                    if (arrived)
                    {
                        this.frame_ = 0;
                        this.mode_ = 2;
                        for (int j4 = 0; j4 < materials.Length; j4++)
                        {
                            materials[j4].state = 2;
                            materials[j4].count = 0;
                        }
                    }
                }
                else if (this.mode_ == 2)
                {
                    MyObject[] materials3 = this.objMan_.SearchAll(1);
                    for (int m = 0; m < materials3.Length; m++)
                    {
                        if (materials3[m].state == 2 && materials3[m].count >= 8)
                        {
                            materials3[m].kill = true;
                        }
                        if (materials3[m].state != 2 || materials3[m].count != 7)
                        {
                            continue;
                        }
                        if (this.qlist3_ == null)
                        {
                            this.qlist3_ = java.util.JTool.MakeArray<int[][]>(new int[2] { 3, 3 });
                            this.qlist3_[1][1] = 1;
                            this.qlist3_[0][0] = 1;
                            this.qlist3_[0][2] = 1;
                            this.qlist3_[2][0] = 1;
                            this.qlist3_[2][2] = 1;
                        }
                        MyObject target = this.objMan_.Search(0);
                        if (materials3[m].id == 0)
                        {
                            target = this.objMan_.Add(-1, materials3[m].id, target.x, target.y, target.h + 16f, 20, 0, this.apdat_.resEffect_.seb[25], 0, 1);
                        }
                        else
                        {
                            int gx;
                            int gy;
                            do
                            {
                                gx = main.Util.Random(3);
                                gy = main.Util.Random(3);
                            }
                            while (this.qlist3_[gy][gx] == 1);
                            this.qlist3_[gy][gx] = 1;
                            target = this.objMan_.Add(-1, materials3[m].id, target.x + (gx - 1) * 8, target.y, target.h + 16f + (gy - 1) * 8, 20, 0, this.apdat_.resEffect_.seb[25 + materials3[m].id], 0, 1);
                        }
                        target.count = target.id * -3;
                        this.apdat_.PlaySe(34);
                    }
                    if (materials3.Length == 0 && this.objMan_.Search(-1) == null)
                    {
                        this.mode_ = 3;
                        this.frame_ = 0;
                    }
                }
                else if (this.mode_ == 3)
                {
                    if (this.frame_ == 5)
                    {
                        MyObject target2 = this.objMan_.Search(0);
                        if (this.value1_ == 0)
                        {
                            this.objMan_.Add(-2, 0, target2.x, target2.y, target2.h + 16f, 30, 0, this.apdat_.resCom_.seb[154], 0, 0);
                            this.apdat_.PlaySe(6);
                        }
                        else
                        {
                            this.objMan_.Add(-2, 0, target2.x, target2.y, target2.h + 16f, 30, 0, this.apdat_.resEffect_.seb[208], 0, 1);
                            this.apdat_.PlayJingle(21, 5);
                        }
                        MyObject resultObject = this.objMan_.Add(2, 0, target2.x, target2.y, target2.h + 16f, 40, 0, (Seb)null, 0, -1);
                        resultObject.count = -1;
                        target2.state = 1;
                        target2.count = 0;
                        this.mode_ = 4;
                        this.frame_ = 0;
                        for (int j4 = 0; j4 < this.ary1_.Size(); j4++)
                        {
                            game.DataPack used = (game.DataPack)this.ary1_.ElementAt(j4);
                            if (used.type_ == 10)
                            {
                                game.Item usedItem = used.GetItem();
                                usedItem.SubStock(1L);
                            }
                            else if (used.type_ == 2)
                            {
                                game.Airplane usedPlane = used.GetPlane();
                                for (int j9 = 0; j9 < usedPlane.parts_.Length; j9++)
                                {
                                    for (int j5 = 0; j5 < usedPlane.parts_[j9].Length; j5++)
                                    {
                                        if (usedPlane.parts_[j9][j5] == null)
                                        {
                                            continue;
                                        }
                                        this.apdat_.AddStockParts(usedPlane.parts_[j9][j5]);
                                        usedPlane.parts_[j9][j5] = null;
                                    }
                                }
                                if (this.apdat_.trunkAirplanes_.Contains(usedPlane))
                                {
                                    this.apdat_.trunkAirplanes_.Remove(usedPlane);
                                }
                                else
                                {
                                    this.apdat_.RemoveAirplane(usedPlane);
                                }
                            }
                            else if (used.type_ == 0)
                            {
                                game.Parts usedParts = used.GetParts();
                                this.apdat_.SubStockParts(usedParts);
                            }
                        }
                        int oldLevel = 0;
                        int oldExp = 0;
                        int oldDurability = 0;
                        int oldDurabilityMax = 0;
                        if (this.airplane_ != null)
                        {
                            oldLevel = this.airplane_.level_;
                            oldExp = this.airplane_.exp_;
                            oldDurability = this.airplane_.durability_;
                            oldDurabilityMax = this.airplane_.durabilityMax_;
                            int[] levelUpInfo = this.airplane_.GetLevelUpInfo(this.list1_[0]);
                            this.airplane_.level_ += levelUpInfo[0];
                            this.airplane_.exp_ = levelUpInfo[1];
                            this.airplane_.durabilityMax_ = main.AppData.ClampMax(this.airplane_.durabilityMax_ + this.list1_[3], this.airplane_.GetDurabilityMax(false));
                            this.airplane_.durability_ = main.AppData.ClampMax(this.airplane_.durability_ + this.list1_[3], this.airplane_.GetDurabilityMax(true));
                        }
                        else
                        {
                            oldLevel = this.parts_.level_;
                            oldExp = this.parts_.exp_;
                            int[] levelUpInfo = this.parts_.GetLevelUpInfo(this.list1_[0]);
                            this.parts_.level_ += levelUpInfo[0];
                            this.parts_.exp_ = levelUpInfo[1];
                        }
                        this.apdat_.TrialCountUp(1);
                        this.apdat_.AutoSave();
                        if (this.airplane_ != null)
                        {
                            this.airplane_.level_ = oldLevel;
                            this.airplane_.exp_ = oldExp;
                            this.airplane_.durability_ = oldDurability;
                            this.airplane_.durabilityMax_ = oldDurabilityMax;
                        }
                        else
                        {
                            this.parts_.level_ = oldLevel;
                            this.parts_.exp_ = oldExp;
                        }
                    }
                }
                else if (this.mode_ == 4)
                {
                    if (this.frame_ > 20)
                    {
                        int exp = 0;
                        int exp2 = (this.airplane_ != null) ? this.airplane_.GetNextExp() : this.parts_.GetNextExp();
                        if (exp2 != -1)
                        {
                            exp = exp2 / 3;
                            exp = Graph.Easing(exp / 20, exp, exp * 20, this.list1_[0], 0);
                            if (exp <= 0)
                            {
                                exp = 1;
                            }
                        }
                        else
                        {
                            exp = this.list1_[0];
                        }
                        exp = main.AppData.ClampMax(exp, this.list1_[0]);
                        bool levelUp = false;
                        if (this.airplane_ != null)
                        {
                            this.airplane_.exp_ += exp;
                            while (this.airplane_.GetNextExp() != -1 && this.airplane_.exp_ >= this.airplane_.GetNextExp())
                            {
                                this.airplane_.exp_ -= this.airplane_.GetNextExp();
                                this.airplane_.LevelUp();
                                levelUp = true;
                                for (int j5 = 0; j5 < 22; j5++)
                                {
                                    int specDiff = this.airplane_.GetSpeck(j5) - this.qlist1_[j5][0];
                                    this.qlist1_[j5][1] = specDiff;
                                }
                            }
                        }
                        else
                        {
                            this.parts_.exp_ += exp;
                            while (this.parts_.GetNextExp() != -1 && this.parts_.exp_ >= this.parts_.GetNextExp())
                            {
                                this.parts_.exp_ -= this.parts_.GetNextExp();
                                this.parts_.LevelUp();
                                levelUp = true;
                                for (int j5 = 0; j5 < 18; j5++)
                                {
                                    int specDiff = this.parts_.GetSpeck(j5) - this.qlist1_[j5][0];
                                    this.qlist1_[j5][1] = specDiff;
                                }
                            }
                        }
                        if (levelUp)
                        {
                            this.objMan_.Add(4, 0, 0f, 0f, 0f, 35, 0, (Seb)null, 0, -1);
                        }
                        this.list1_[0] -= exp;
                        if (this.list1_[3] > 0)
                        {
                            exp = main.AppData.Clamp(this.list1_[3] / 10, 1, 5);
                            if (this.airplane_.durability_ >= this.airplane_.GetDurabilityMax(false) && this.airplane_.GetDurabilityMax(true) >= this.airplane_.GetDurabilityMax(false))
                            {
                                exp = this.list1_[3];
                            }
                            if (exp > 0)
                            {
                                this.list1_[3] -= exp;
                                this.airplane_.durabilityMax_ = main.AppData.ClampMax(this.airplane_.durabilityMax_ + exp, this.airplane_.GetDurabilityMax(false));
                                this.airplane_.durability_ = main.AppData.ClampMax(this.airplane_.durability_ + exp, this.airplane_.GetDurabilityMax(true));
                            }
                        }
                        if (this.list1_[0] <= 0 && this.list1_[3] <= 0)
                        {
                            this.mode_ = 5;
                            this.frame_ = 0;
                            int newLevel = (this.airplane_ != null) ? this.airplane_.level_ : this.parts_.level_;
                            if (this.list1_[2] != newLevel)
                            {
                                this.text_ = MyFormBase.LT("レベルが <co=0,0,255> <0> </co>アップしました!!", (long)(newLevel - this.list1_[2]));
                            }
                            else
                            {
                                this.text_ = MyFormBase.LT("経験値を <0> 獲得しました", (long)this.list1_[1]);
                            }
                        }
                    }
                }
                else if (this.mode_ == 5 && this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return base.Pop();
                }
                for (int j4 = 0; j4 < this.qlist1_.Length; j4++)
                {
                    if (this.qlist1_[j4][1] != 0)
                    {
                        this.qlist1_[j4][2]++;
                    }
                }
            }
            else if (this.type_ == TYPE_LOBBY)
            {
                if (this.mode_ == 0)
                {
                    this.frame_++;
                    this.formMan_.DrawAllForms();
                    if (this.frame_ >= 15)
                    {
                        this.frame_ = 0;
                        this.mode_ = 1;
                    }
                    return true;
                }
                if (this.mode_ == 2)
                {
                    this.frame_++;
                    if (this.frame_ >= 15)
                    {
                        return base.Pop();
                    }
                    return true;
                }
                if ((int)this.apdat_.save_.ints[121] == 0)
                {
                    if (this.dialog_ != null)
                    {
                        if (this.dialog_.result_ == 0 && this.focus_ == 1)
                        {
                            if (this.select2_ == 0)
                            {
                                this.ThreadStart(16, (object[])null);
                            }
                            else
                            {
                                this.ThreadStart(1, (object[])null);
                            }
                            this.dialog_ = (SubForm)null;
                            return true;
                        }
                        this.dialog_ = (SubForm)null;
                    }
                    this.ScrollControl(this.lobbyList_.Length, 7);
                    if (this.focus_ == 1)
                    {
                        if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                        {
                            this.select2_ = (this.select2_ - 1 + 2) % 2;
                        }
                        else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                        {
                            this.select2_ = (this.select2_ + 1 + 2) % 2;
                        }
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        if (this.focus_ == 0)
                        {
                            if (this.select_ < this.lobbyList_.Length)
                            {
                                this.ThreadStart(1, new object[2] { 1, this.lobbyList_[this.select_] });
                            }
                        }
                        else if (this.focus_ == 1)
                        {
                            if (this.select2_ == 0)
                            {
                                return this.Push(MyFormBase.LT("他のチームへ協力を求めます"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                            }
                            return this.Push(MyFormBase.LT("自分のチームだけで\n出発しますか？"), MyFormBase.LT(MyFormBase.BUTTONSTR_HAI_IIE));
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                    else if (this.apdat_.IsPushSoftLabel(49))
                    {
                        this.ThreadStart(15, (object[])null);
                    }
                }
                else
                {
                    this.frame_++;
                    if (this.lobbyCoopUpdateTime_ == 0L)
                    {
                        this.lobbyCoopUpdateTime_ = main.AppData.GetTimeMillis();
                    }
                    long diffms = main.AppData.GetTimeMillis() - this.lobbyCoopUpdateTime_;
                    if (this.thState_ == 0 && this.lobbyCoop_ == null)
                    {
                        long diff = 0L;
                        if (this.lobbyCoopUpdateCount_ <= 1)
                        {
                            diff = 5L;
                        }
                        else if (this.lobbyCoopUpdateCount_ <= 4)
                        {
                            diff = 10L;
                        }
                        else
                        {
                            diff = 20L;
                        }
                        if (diffms >= diff * 1000)
                        {
                            this.lobbyCoopUpdateCount_++;
                            this.ThreadStart(19, (object[])null);
                        }
                    }
                    if (this.lobbyCoop_ != null)
                    {
                        this.lobbyCoopFrame_++;
                        if (this.lobbyCoopFrame_ == 10)
                        {
                            this.apdat_.ExecEvent(518, this.lobbyCoop_.teamName_ + "\t" + this.lobbyCoop_.members_[0].name_);
                        }
                    }
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        this.select2_ = (this.select2_ - 1 + 2) % 2;
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.select2_ = (this.select2_ + 1 + 2) % 2;
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                    {
                        if (this.select2_ == 0)
                        {
                            if (this.lobbyCoop_ != null)
                            {
                                this.ThreadStart(1, new object[2] { 0, this.lobbyCoop_ });
                            }
                        }
                        else if (this.select2_ == 1)
                        {
                            this.ThreadStart(17, (object[])null);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(3))
                    {
                        this.ThreadInterrupt();
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                    else if (this.apdat_.IsPushSoftLabel(49))
                    {
                        this.ThreadStart(18, (object[])null);
                    }
                }
            }
            else if (this.type_ == TYPE_CONTACT)
            {
                this.frame_++;
                this.UpdateViewport();
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                bool esc = false;
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    int command = this.list1_[this.select_];
                    if (command == 3)
                    {
                        return this.Pop(0);
                    }
                    if (command == 2)
                    {
                        this.apdat_.ExecEvent(520);
                        return this.Pop(1);
                    }
                    if (command == 4)
                    {
                        esc = true;
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    esc = true;
                }
                if (esc)
                {
                    this.apdat_.ExecEvent(523);
                    this.apdat_.ClearVapour(this.viewport_);
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CREATURE_LIST)
            {
                int[] menu9;
                if (this.dialog_ != null)
                {
                    menu9 = this.qlist1_[this.page_];
                    int select2 = this.dialog_.list1_[this.dialog_.page_];
                    int menuSelect5 = main.Util.Search(menu9, select2, 0, -1);
                    if (menuSelect5 != -1)
                    {
                        this.select_ = menuSelect5;
                    }
                    this.ScrollUpdate(menu9.Length, 6);
                    this.dialog_ = (SubForm)null;
                }
                if (this.ary1_ != (java.util.Vector)null)
                {
                    if (this.ary1_.Size() == 0)
                    {
                        this.ary1_ = null;
                    }
                    else
                    {
                        data.PhotoBonusData photoBonus = (data.PhotoBonusData)this.ary1_.FirstElement();
                        try
                        {
                            if (photoBonus.script_.Length > 0)
                            {
                                this.apdat_.ExecuteScript(photoBonus.script_, true, MyFormBase.Comma(photoBonus.points_), new int[2] { photoBonus.item_, photoBonus.itemNum_ }, 0);
                            }
                            else
                            {
                                this.apdat_.ExecEvent(525, MyFormBase.Comma(photoBonus.points_), new int[2] { photoBonus.item_, photoBonus.itemNum_ });
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        photoBonus.ChangeState(2);
                        this.ary1_.RemoveElementAt(0);
                    }
                }
                int key3 = this.page_;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (key3 != this.page_)
                {
                    this.scrollValue_ = (this.select_ = 0);
                }
                menu9 = this.qlist1_[this.page_];
                this.ScrollControl(menu9.Length, 6);
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    data.CreatureData cdata = this.apdat_.creatureData_[menu9[this.select_]];
                    if (cdata != null && cdata.state_ == 1)
                    {
                        System.Collections.Generic.List<int> creatureIds = new System.Collections.Generic.List<int>();
                        for (int l5 = 0; l5 < menu9.Length; l5++)
                        {
                            cdata = this.apdat_.creatureData_[menu9[l5]];
                            if (cdata.state_ == 1)
                            {
                                creatureIds.Add(cdata.id_);
                            }
                        }
                        if (creatureIds.Count > 0)
                        {
                            this.dialog_ = new SubForm(TYPE_CREATURE_BOOK);
                            this.dialog_.list1_ = creatureIds.ToArray();
                            this.dialog_.page_ = main.AppData.ClampMin(main.Util.Search(this.dialog_.list1_, menu9[this.select_], 0, -1), 0);
                            return base.Push(this.dialog_);
                        }
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_CREATURE_BOOK)
            {
                int key4 = this.page_;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                this.frame_++;
                if (this.imgTmp_ == null && key4 == this.page_)
                {
                    data.CreatureData cdata2 = this.apdat_.creatureData_[this.list1_[this.page_]];
                    if (cdata2.photoBestRank_ != -1)
                    {
                        this.imgTmp_ = this.apdat_.MakePhoto(cdata2, this.apdat_.stageData_[cdata2.photoBestStage_], cdata2.photoBestRank_);
                    }
                    this.frame_ = 0;
                }
                if (key4 != this.page_)
                {
                    if (this.imgTmp_ != null)
                    {
                        this.imgTmp_.Dispose();
                    }
                    this.imgTmp_ = null;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_MARKET_NOTES)
            {
                this.frame_ = (this.frame_ + 1) % int.MaxValue;
                int page3 = this.page_;
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1) % this.marketNotes_.Length;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + this.marketNotes_.Length) % this.marketNotes_.Length;
                }
                if (page3 != this.page_)
                {
                    this.textLay_.SetText(this.marketNotes_[this.page_]);
                    this.textLay_.Flush();
                }
                if (this.apdat_.IsPushSoftLabel(3, bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_BILLING_ERR)
            {
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_BUY_BILLING_ITEM)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.select_ = (this.select_ - 1 + 2) % 2;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.select_ = (this.select_ + 1 + 2) % 2;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.select_ == 0)
                    {
                        return base.Push(new SubForm(TYPE_MARKET_NOTES));
                    }
                    if (this.select_ == 1)
                    {
                        this.ThreadStart(21, (object[])null);
                        return true;
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_RECEIVED_MARKET || this.type_ == TYPE_RECEIVED_INSTALLBONUS)
            {
                if (this.frame_ == 0)
                {
                    this.apdat_.PlaySe(6);
                }
                this.frame_ = (this.frame_ + 1) % int.MaxValue;
                if (this.frame_ >= 50)
                {
                    this.apdat_.resCom_.seb[42].Frame();
                }
                if (this.apdat_.IsPushSoftLabel(3, bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.frame_ < 50)
                    {
                        this.frame_ = 50;
                    }
                    else
                    {
                        if (this.type_ == TYPE_RECEIVED_MARKET)
                        {
                            MyBilling billing2 = MyBilling.GetInstance();
                            billing2.Provisioning(this.applyTask_);
                            BillingItem item = this.applyTask_.item_;
                            if (item != null)
                            {
                                if (!this.apdat_.CheckAlreadyEvent(552) && item.id_ == 20)
                                {
                                    this.apdat_.ExecEvent(552, data.WappenData.GetWappen(item).name_);
                                }
                                if (!this.apdat_.CheckAlreadyEvent(553) && item.id_ == 21)
                                {
                                    this.apdat_.ExecEvent(553, data.WappenData.GetWappen(item).name_);
                                }
                            }
                        }
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_KIYAKU)
            {
                this.frame_ = (this.frame_ + 1) % int.MaxValue;
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.select_ == 100)
                    {
                        string url;
                        if (main.AppData.GetPlatform() == 3)
                        {
                            if (MyFormBase.Jp())
                            {
                                url = "http://www.app-policy.example/iphone/policy/app_gm" + Config.PID + "_kiyaku.html";
                            }
                            else
                            {
                                url = "http://www.app-policy.example/iphone/en/policy/app_gm" + Config.PID + "_kiyaku.html";
                            }
                        }
                        else if (MyFormBase.Jp())
                        {
                            url = "http://www.app-policy.example/android/policy/app_gm" + Config.PID + "_kiyaku.html";
                        }
                        else
                        {
                            url = "http://www.app-policy.example/android/en/policy/app_gm" + Config.PID + "_kiyaku.html";
                        }
                        if (!bririlin.unity.ui.Canvas.OpenBrowser(url))
                        {
                            this.Push(MyFormBase.LT("通信に失敗しました"));
                        }
                    }
                    else if (this.select_ == 101)
                    {
                        this.apdat_.sysSave_.ints[24] = (SecureInt)1;
                        this.apdat_.SaveSystem();
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_MARKET_RIREKI)
            {
                int page4 = this.page_;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + 2) % 2;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + 2) % 2;
                }
                if (page4 != this.page_)
                {
                    this.scrollValue_ = (this.select_ = 0);
                }
                if (this.page_ == 0)
                {
                    this.ScrollControl(this.ary1_.Size(), 7);
                }
                else
                {
                    this.ScrollControl(MyCoin.GetInstance().GetLog().Count, 7);
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_WAPPEN_DETAIL)
            {
                this.frame_++;
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    data.WappenData wappen = data.WappenData.GetWappen(this.billingItem_);
                    if (!wappen.HasGet())
                    {
                        this.dialog_ = new SubForm(TYPE_BUY_BILLING_ITEM);
                        this.dialog_.billingItem_ = this.billingItem_;
                        this.dialog_.skipUpdateBillingSales_ = true;
                        base.Push(this.dialog_);
                        return this.Pop(1);
                    }
                    return base.Pop();
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_BUILD_CONFIRM)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        return this.Pop(1);
                    }
                    this.dialog_ = (SubForm)null;
                }
                int speed3 = 0;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    speed3 = 1;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    speed3 = -1;
                }
                if (speed3 == 0)
                {
                    this.pressFrame_ = 0;
                }
                else
                {
                    this.pressFrame_++;
                    if (this.pressFrame_ > 60)
                    {
                        speed3 *= 5;
                    }
                    else if (this.pressFrame_ > 10)
                    {
                        speed3 *= 2;
                    }
                }
                if (speed3 != 0)
                {
                    int med = this.apdat_.GetMedal();
                    this.value3_ = main.AppData.ClampMin(this.value3_ + speed3, 0);
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return base.Push(this.dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("建築を開始します"), this.value3_, -1));
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_BUILD_FINISH)
            {
                if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
                {
                    this.frame_ = 17;
                }
                if (this.frame_ >= 17)
                {
                    this.apdat_.resCom_.seb[42].Frame();
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                    {
                        this.ary1_.RemoveElementAt(0);
                        if (this.ary1_.Size() == 0)
                        {
                            return base.Pop();
                        }
                    }
                }
            }
            else if (this.type_ == TYPE_WORK_SPEEDUP)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        main.Counter.CountUp(main.Counter.Type.Speed, this.value3_, null);
                        this.apdat_.SubMedal(this.value3_, 4, new int[0]);
                        long count4 = this.value3_ * 3600000L;
                        if (this.floor_.state_ == 1)
                        {
                            this.floor_.buildTimeLength_ = main.AppData.ClampMin(this.floor_.buildTimeLength_ - count4, 0L);
                            if (main.AppData.GetTimeMillis() - this.floor_.buildTimeBegin_ < this.floor_.buildTimeLength_)
                            {
                                this.apdat_.AddPopupMessage(0, MyFormBase.LT("<co=60,100,200><0></co>の工期が短縮!!", this.floor_.GetName()));
                                this.apdat_.PlaySe(34);
                            }
                            else
                            {
                                this.floor_.Init(this.floor_.modelId_);
                                SubForm finishForm = new SubForm(TYPE_BUILD_FINISH);
                                finishForm.ary1_ = new java.util.Vector();
                                finishForm.ary1_.Add(this.floor_);
                                base.Push(finishForm);
                            }
                        }
                        else
                        {
                            LaboTask task = this.floor_.laboTask_;
                            if (this.valueL1_ - count4 <= 0L)
                            {
                                this.LaboTaskFinish(this.floor_);
                            }
                            else
                            {
                                task.medal_ += this.value3_;
                                long[][] workTimes = new long[task.workTask_.Size()][];
                                for (int w = 0; w < task.workTask_.Size(); w++)
                                {
                                    int[] work = (int[])task.workTask_.ElementAt(w);
                                    workTimes[w] = new long[2] { w, work[2] };
                                }
                                workTimes[0][1] -= task.workTime_;
                                for (int w = 0; w < workTimes.Length - 1; w++)
                                {
                                    for (int r = workTimes.Length - 1; r > w; r--)
                                    {
                                        if (workTimes[r - 1][1] > workTimes[r][1])
                                        {
                                            long[] swap = workTimes[r];
                                            workTimes[r] = workTimes[r - 1];
                                            workTimes[r - 1] = swap;
                                        }
                                    }
                                }
                                for (int w = 0; w < 2 && count4 > 0; w++)
                                {
                                    long share = count4 / workTimes.Length;
                                    for (int t = 1; t < workTimes.Length; t++)
                                    {
                                        long cut = main.AppData.ClampMax(workTimes[t][1] - workTimes[0][1], share);
                                        workTimes[t][1] -= cut;
                                        count4 -= cut;
                                        task.totalTime_ -= cut;
                                    }
                                    share = count4 / workTimes.Length;
                                    for (int t = 0; t < workTimes.Length; t++)
                                    {
                                        long cut = main.AppData.ClampMax(share, workTimes[t][1]);
                                        workTimes[t][1] -= cut;
                                        count4 -= cut;
                                        task.totalTime_ -= cut;
                                    }
                                }
                                for (int t = 0; t < workTimes.Length; t++)
                                {
                                    int[] work2 = (int[])task.workTask_.ElementAt((int)workTimes[t][0]);
                                    work2[2] = (int)workTimes[t][1];
                                    if (workTimes[t][0] == 0L)
                                    {
                                        work2[2] += (int)task.workTime_;
                                    }
                                }
                                this.apdat_.AddPopupMessage(0, MyFormBase.LT("<co=60,100,200><0></co>がｽﾋﾟｰﾄﾞｱｯﾌﾟ!!", this.floor_.GetName()));
                                this.apdat_.PlaySe(34);
                            }
                        }
                        return this.Pop(0);
                    }
                    this.dialog_ = (SubForm)null;
                }
                int speed4 = 0;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    speed4 = 1;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    speed4 = -1;
                }
                if (speed4 == 0)
                {
                    this.pressFrame_ = 0;
                }
                else
                {
                    this.pressFrame_++;
                    if (this.pressFrame_ > 60)
                    {
                        speed4 *= 5;
                    }
                    else if (this.pressFrame_ > 10)
                    {
                        speed4 *= 2;
                    }
                }
                if (speed4 != 0)
                {
                    int med2 = this.apdat_.GetMedal();
                    this.value3_ = main.AppData.ClampMin(this.value3_ + speed4, 0);
                }
                if (this.value3_ > 0 && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    return base.Push(this.dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("<0>を使って作業を\nスピードアップします", "青空ﾒﾀﾞﾙ"), this.value3_, -1));
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_TECHNOLOGY_LVUP)
            {
                this.frame_++;
                if (this.frame_ == 25)
                {
                    this.CreateConfetti();
                }
                if (this.frame_ == 20)
                {
                    this.apdat_.PlayJingle(4, 20);
                }
                this.UpdateConfetti();
                if (this.frame_ >= 40)
                {
                    this.switch1_ = true;
                }
                if (this.switch1_)
                {
                    this.apdat_.resCom_.seb[42].Frame();
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                    {
                        if (this.technology_.level_ >= this.technology_.levelups_.Length)
                        {
                            this.apdat_.ExecEvent(548, this.technology_.name_);
                        }
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_DIALOG_MEDAL)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.select_ = (this.select_ + 1 + this.selectButtons_.Length) % this.selectButtons_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.select_ = (this.select_ - 1 + this.selectButtons_.Length) % this.selectButtons_.Length;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.selectButtons_.Length == 1)
                    {
                        return base.Pop();
                    }
                    if ((this.select_ == 0 && this.value1_ <= this.apdat_.GetMedal()) || this.select_ == 1)
                    {
                        return this.Pop(this.select_);
                    }
                }
                else
                {
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                    {
                        SubForm shopForm = new SubForm(this.apdat_.Check(4398046511104L) ? TYPE_MEDAL_SHOP : TYPE_MEDAL_SHOP2);
                        shopForm.arg1_ = 1;
                        base.Push(shopForm);
                        if (this.selectButtons_.Length == 1)
                        {
                            return base.Pop();
                        }
                        return true;
                    }
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                }
            }
            else if (this.type_ == TYPE_TRUNK_ROOM)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.dialogId_ == DLGID_TRUNK_EXPAND)
                    {
                        if (this.dialog_.result_ == 0)
                        {
                            this.apdat_.SubMedal(this.apdat_.GetTrunkExpandCost(), 4, new int[0]);
                            this.apdat_.save_.ints[151]++;
                            this.apdat_.ExecEvent(591);
                            main.Counter.CountUp(main.Counter.Type.Trunk, 1, null);
                        }
                    }
                    else
                    {
                        System.Collections.Generic.List<Airplane> push2list = new System.Collections.Generic.List<Airplane>();
                        bool[] select3 = this.dialog_.selectList_;
                        int[] indes = this.dialog_.list1_;
                        for (int bi = 0; bi < indes.Length; bi++)
                        {
                            if (!select3[bi])
                            {
                                continue;
                            }
                            Airplane plane2 = this.GetPlane(indes[bi]);
                            push2list.Add(plane2);
                            if (this.dialog_.type_ == TYPE_TRUNK_PUSH_LIST)
                            {
                                this.apdat_.trunkAirplanes_.Add(plane2);
                            }
                            else
                            {
                                this.apdat_.AddAirplane(plane2);
                            }
                        }
                        foreach (Airplane plane3 in push2list)
                        {
                            if (this.dialog_.type_ == TYPE_TRUNK_PUSH_LIST)
                            {
                                this.apdat_.RemoveAirplane(plane3);
                            }
                            else
                            {
                                this.apdat_.trunkAirplanes_.Remove(plane3);
                            }
                        }
                        if (push2list.Count > 0)
                        {
                            this.formMan_.DrawAllForms();
                            this.apdat_.frmGame_.ResetOffscreen();
                            if (this.dialog_.type_ == TYPE_TRUNK_PUSH_LIST)
                            {
                                this.apdat_.ExecEvent(586, string.Empty + push2list.Count);
                            }
                            else
                            {
                                this.apdat_.ExecEvent(588, string.Empty + push2list.Count);
                            }
                        }
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.select_ = (this.select_ - 1 + 3) % 3;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.select_ = (this.select_ + 1 + 3) % 3;
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.select_ == 0)
                    {
                        if (this.apdat_.airplanes_.Size() <= 0)
                        {
                            return this.Push(MyFormBase.LT("飛行機を所有していません"));
                        }
                        this.apdat_.ExecEvent(585);
                        this.dialog_ = new SubForm(TYPE_TRUNK_PUSH_LIST);
                        return base.Push(this.dialog_);
                    }
                    if (this.select_ == 1)
                    {
                        if (this.apdat_.trunkAirplanes_.Size() <= 0)
                        {
                            return this.Push(MyFormBase.LT("飛行機を預けていません"));
                        }
                        this.apdat_.ExecEvent(587);
                        this.dialog_ = new SubForm(TYPE_TRUNK_POP_LIST);
                        return base.Push(this.dialog_);
                    }
                    if (this.select_ == 2)
                    {
                        if (this.apdat_.GetTrunkExpandMax() <= (int)this.apdat_.save_.ints[151])
                        {
                            return this.Push(MyFormBase.LT("これ以上拡張出来ません"));
                        }
                        int need4 = this.apdat_.GetTrunkExpandCost();
                        return base.Push(this.dialog_ = MakeMedalDialogYesNo(MyFormBase.LT("<0>を<co=60,100,200><1>枚</co>使って、\n契約台数を<co=60,100,200><2>台</co>増やします", string.Concat(new object[]
                        {
                        "青空ﾒﾀﾞﾙ\t",
                        need4,
                        "\t",
                        this.apdat_.GetTrunkExpandAdd()
                        })), need4, DLGID_TRUNK_EXPAND));
                    }
                }
                else
                {
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        if (this.apdat_.trunkAirplanes_.Size() > this.apdat_.GetTrunkMax())
                        {
                            this.apdat_.ExecEvent(589, string.Empty + this.apdat_.GetTrunkMax());
                            return true;
                        }
                        this.apdat_.ExecEvent(584);
                        return base.Pop();
                    }
                    if (this.apdat_.IsPushSoftLabel(41))
                    {
                        SubForm saleForm = new SubForm(TYPE_SALE_PLANE_SELECT2);
                        saleForm.list1_ = new int[this.apdat_.trunkAirplanes_.Size()];
                        for (int j4 = 0; j4 < saleForm.list1_.Length; j4++)
                        {
                            saleForm.list1_[j4] = 200 + j4;
                        }
                        return base.Push(saleForm);
                    }
                }
            }
            else if (this.type_ == TYPE_FRIEND_INVITE)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_GIFT)
                    {
                        this.apdat_.save_.ints[156] = (SecureInt)1;
                        this.apdat_.AutoSave();
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.value1_ == 1)
                {
                    this.value1_ = 0;
                    string url = "https://play.google.com/store/apps/details?id=" + bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName() + "&referrer=friend_invitation%3D" + bririlin.unity.system.BririlinBase.GetInstance().GetFriendId();
                    string title = MyFormBase.LT("フレンド紹介 あおぞら探検隊");
                    string email = MyFormBase.LT("", url);
                    native.AppPlugin.LaunchMailer(title, email);
                    this.apdat_.save_.ints[6] = (SecureInt)this.chara_.id_;
                    this.apdat_.ExecEvent(598);
                    if ((int)this.apdat_.save_.ints[156] == 0)
                    {
                        this.dialog_ = new SubForm(TYPE_GIFT);
                        this.dialog_.data_ = new game.DataPack(this.apdat_.GetItem(20, 0)).SetOption(this.apdat_.GetFriendInviteBonus());
                        this.dialog_.chara_ = this.chara_;
                        return base.Push(this.dialog_);
                    }
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    this.apdat_.ExecEvent(599);
                    this.value1_ = 1;
                }
                else
                {
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                    {
                        this.apdat_.save_.ints[6] = (SecureInt)this.chara_.id_;
                        this.apdat_.ExecEvent(597);
                    }
                }
            }
            else if (this.type_ == TYPE_TRIAL_LIST)
            {
                if (this.frame_ % 20 == 0)
                {
                    this.apdat_.UpdateTrialEvents();
                }
                this.frame_++;
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    for (int j4 = 0; j4 < this.apdat_.trialEvents_.Length; j4++)
                    {
                        if (this.apdat_.trialEvents_[j4] != null && this.apdat_.trialEvents_[j4].read_)
                        {
                            this.apdat_.trialEvents_[j4].new_ = false;
                        }
                    }
                    this.apdat_.ExecEvent(610);
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_TRIAL_RESULT)
            {
                int count5 = 1;
                if (this.canvas_.CheckKeyState(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    count5 = 5;
                }
                for (int step = 0; step < count5; step++)
                {
                    if (this.select_ == -1)
                    {
                        this.frame_++;
                        if (this.frame_ > 5)
                        {
                            this.select_ = 0;
                            this.frame_ = 0;
                        }
                    }
                    else if (this.select_ < this.qlist1_.Length)
                    {
                        this.qlist1_[this.select_][0]++;
                        if (this.qlist1_[this.select_][0] == 23)
                        {
                            game.TrialEvent trialEvent = this.apdat_.trialEvents_[this.select_];
                            if (trialEvent != null)
                            {
                                if (trialEvent.achieve_)
                                {
                                    this.value2_ += this.apdat_.trialEvents_[this.select_].medal_;
                                    this.apdat_.PlaySe(6);
                                }
                                else
                                {
                                    this.apdat_.PlaySe(7);
                                }
                            }
                        }
                        if (this.qlist1_[this.select_][0] >= 40)
                        {
                            this.select_++;
                        }
                    }
                    if (this.value1_ == this.value2_)
                    {
                        this.frame2_ = 0;
                    }
                    else
                    {
                        if (this.frame2_ % 2 == 0)
                        {
                            this.value1_++;
                        }
                        this.frame2_++;
                    }
                }
                if (this.select_ >= this.apdat_.trialEvents_.Length && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    int achieve = 0;
                    int medal = 0;
                    for (int t = 0; t < this.apdat_.trialEvents_.Length; t++)
                    {
                        game.TrialEvent trialEvent2 = this.apdat_.trialEvents_[t];
                        if (trialEvent2 != null && trialEvent2.achieve_)
                        {
                            achieve++;
                            medal += trialEvent2.medal_;
                        }
                    }
                    int eventId = 606;
                    if (achieve == 0)
                    {
                        eventId = 604;
                    }
                    else if (achieve == this.apdat_.trialEvents_.Length)
                    {
                        eventId = 608;
                    }
                    else
                    {
                        eventId = Graph.Easing(605, 607, this.apdat_.trialEvents_.Length - 2, achieve - 1, 0);
                    }
                    this.apdat_.ExecEvent(eventId, string.Empty + medal, new int[1] { medal });
                    this.apdat_.save_.lngs[35] = (SecureLong)(main.AppData.GetTimeMillis() + 3600000L);
                    this.apdat_.save_.lngs[34] = (SecureLong)(-1);
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_COMPENSATION)
            {
                if (this.apdat_.compensations_.Count == 0)
                {
                    this.apdat_.AutoSave();
                    return base.Pop();
                }
                string compensation = this.apdat_.compensations_[0];
                this.apdat_.compensations_.RemoveAt(0);
                string[] sections = compensation.Split(new char[1] { '|' });
                int[] script = null;
                string words = null;
                int[] items = null;
                for (int s = 0; s < sections.Length; s++)
                {
                    string[] values = sections[s].Split(new char[1] { ',' });
                    if (s == 0)
                    {
                        script = new int[values.Length];
                    }
                    if (s == 1)
                    {
                        words = string.Empty;
                    }
                    if (s == 2)
                    {
                        items = new int[values.Length];
                    }
                    for (int v = 0; v < values.Length; v++)
                    {
                        values[v] = values[v].Trim();
                        if (s == 0)
                        {
                            script[v] = int.Parse(values[v]);
                        }
                        if (s == 1)
                        {
                            if (words.Length > 0)
                            {
                                words += "\t";
                            }
                            words += values[v];
                        }
                        if (s == 2)
                        {
                            items[v] = int.Parse(values[v]);
                        }
                    }
                }
                this.apdat_.ExecuteScript(script, true, words, items);
            }
            else if (this.type_ == TYPE_ARENA || this.type_ == TYPE_ARENA_REVANGE)
            {
                if (this.dialog_ != null)
                {
                    if (this.dialog_.type_ == TYPE_ARENA_PLAN && this.dialog_.result_ != -1)
                    {
                        return base.Pop();
                    }
                    this.dialog_ = (SubForm)null;
                }
                if (this.friend_ != null)
                {
                    if (this.friend_.result_ != -1)
                    {
                        this.arenaRequestFriendId_ = this.friend_.result_;
                        this.mode_ = 0;
                        this.frame_ = 0;
                        this.ThreadStart(24, (object[])null);
                    }
                    this.friend_ = null;
                }
                this.frame_++;
                if (this.mode_ == 2 && this.frame_ >= 2)
                {
                    this.mode_ = 1;
                    this.frame_ = 0;
                }
                if (this.arenaLog_ == null)
                {
                    if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                    {
                        this.select_ = (this.select_ - 1 + 2) % 2;
                    }
                    else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                    {
                        this.select_ = (this.select_ + 1 + 2) % 2;
                    }
                }
                if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK))
                {
                    if (this.select_ == 0)
                    {
                        if (this.page_ < this.arenaTeams_.Length && this.arenaTeams_[this.page_].exist_)
                        {
                            game.ArenaTeam team = this.arenaTeams_[this.page_];
                            if (this.arenaLog_ == null)
                            {
                                int cost = this.apdat_.GetArenaCost(team);
                                if ((int)this.apdat_.save_.ints[25] < cost)
                                {
                                    if (!this.apdat_.CheckAlreadyEvent(226))
                                    {
                                        this.apdat_.ExecEvent(226);
                                    }
                                    else
                                    {
                                        base.Push(MakeStaminaDialog());
                                    }
                                    return true;
                                }
                            }
                            this.dialog_ = new SubForm(TYPE_ARENA_PLAN);
                            this.dialog_.arenaTeam_ = team;
                            this.dialog_.arenaLog_ = this.arenaLog_;
                            return base.Push(this.dialog_);
                        }
                    }
                    else if (this.page_ + 1 < this.arenaTeams_.Length)
                    {
                        this.page_++;
                        this.mode_ = 2;
                        this.frame_ = 0;
                    }
                    else
                    {
                        this.mode_ = 0;
                        this.arenaRequestFriendId_ = -1;
                        this.ThreadStart(24, (object[])null);
                        this.frame_ = 0;
                    }
                }
                else
                {
                    if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                    {
                        game.ArenaTeam team = this.arenaTeams_[this.page_];
                        SubForm planeInfoForm = new SubForm(TYPE_ARENA_AIRPLANE_INFO);
                        planeInfoForm.ary1_ = new java.util.Vector();
                        for (int j4 = 0; j4 < team.pilots_.Length; j4++)
                        {
                            planeInfoForm.ary1_.Add(team.pilots_[j4]);
                        }
                        return base.Push(planeInfoForm);
                    }
                    if (this.apdat_.IsPushSoftLabel(3))
                    {
                        return base.Pop();
                    }
                    if (this.apdat_.IsPushSoftLabel(54))
                    {
                        SubForm logForm = new SubForm(TYPE_ARENA_LOG);
                        logForm.page_ = 1;
                        return base.Push(logForm);
                    }
                    if (this.apdat_.IsPushSoftLabel(38))
                    {
                        base.Push(this.friend_ = new system.form.FriendForm(15));
                    }
                }
            }
            else if (this.type_ == TYPE_ARENA_LOG)
            {
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
                {
                    this.page_ = (this.page_ - 1 + 2) % 2;
                }
                else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
                {
                    this.page_ = (this.page_ + 1 + 2) % 2;
                }
                if (this.oldPage_ != this.page_)
                {
                    this.scrollValue_ = (this.select_ = 0);
                    this.oldPage_ = this.page_;
                }
                if (this.page_ == 0)
                {
                    if (!this.arenaRankingSucceed_)
                    {
                        this.requestArenaRanking_ = true;
                    }
                    this.ScrollControl(this.ary1_.Size(), 4);
                    if (this.ary1_.Size() > 0 && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_CHECK))
                    {
                        game.ArenaLog targetLog = (game.ArenaLog)this.ary1_.ElementAt(this.select_);
                        if (!targetLog.decision_)
                        {
                            SubForm revengeForm = new SubForm(TYPE_ARENA_REVANGE);
                            revengeForm.arenaLog_ = targetLog;
                            return base.Push(revengeForm);
                        }
                    }
                    else if (this.apdat_.IsPushSoftLabel(19))
                    {
                        this.mode_ = (this.mode_ + 1) % 2;
                    }
                }
                else if (this.page_ == 1)
                {
                    if (this.apdat_.IsPushSoftLabel(49))
                    {
                        this.requestArenaRanking_ = true;
                    }
                    if (this.requestArenaRanking_)
                    {
                        this.ThreadStart(25, (object[])null);
                        this.requestArenaRanking_ = false;
                    }
                    else if (this.arenaRanking_[0].Length > 0)
                    {
                        this.ScrollControl(this.arenaRanking_[0].Length, 7);
                    }
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_ARENA_EXPLAIN)
            {
                int move2 = 14;
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
                {
                    this.scrollValue_ = main.AppData.Clamp(this.scrollValue_ - move2, 0, this.value1_ - this.value2_);
                }
                if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
                {
                    this.scrollValue_ = main.AppData.Clamp(this.scrollValue_ + move2, 0, this.value1_ - this.value2_);
                }
                if ((this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_OK) || this.apdat_.IsPushSoftLabel(3)))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_ITEM_TEST)
            {
                this.ScrollControl(this.list1_.Length, 11);
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            else if (this.type_ == TYPE_JOB_TEST)
            {
                this.ScrollControl(this.apdat_.jobData_.Length, 4);
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return base.Pop();
                }
            }
            return true;
        }
	}
}
