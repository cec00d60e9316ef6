/*
 * A single form manager running at 20 frames per second. Before each update it compares the top
 * form with the previous one so a SubForm can be told to wait or to ignore earlier touches. After
 * each update it plays queued sound effects and advances a loop counter. It also asks for
 * confirmation before termination.
 */
using java.lang;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace form{
	
public class FormManager:FormManagerBase{
	private int lastTopFormId_;

	private int lastTopFormType_;

	private int lastTopFormChara_;

	public int loopCounter_;

	private int selectKeyWait_;

	/// <summary>
	/// Created on the first GetInstance call and reused afterwards.
	/// </summary>
	private static FormManager instance_=null;

	internal FormManager(){
		SetTargetFps(20);
		// Starting at -1 keeps the first top form from matching a stored id.
		lastTopFormId_=-1;
		lastTopFormType_=-1;
	}

	/// <summary>
	/// Push, Pop and RemoveAllForms as the screens call them: they answer true, so a form's
	/// Update can return their result. Pop without a form closes the top one.
	/// </summary>
	public new bool Push(FormBase form){
		base.Push(form);
		return true;
	}

	public bool Pop(){
		Pop(GetTopForm());
		return true;
	}

	public new bool RemoveAllForms(){
		base.RemoveAllForms();
		return true;
	}

	public static FormManager GetInstance(){
		if(instance_==null){
			instance_=new FormManager();
		}
		return instance_;
	}

	public override void Resume(){
		base.Resume();
	}

	protected override void PreUpdate(){
		base.PreUpdate();
		FormBase formBase=GetTopForm();
		// A top form with id 6 is cast to SubForm. If it was already on top with type 0 and its
		// humanCharaIndex_ has changed, it waits 5.
		if(formBase.GetId()==6){
			SubForm subForm=(SubForm)formBase;
			if(formBase.GetId()==lastTopFormId_){
				if(subForm.type_==0){
					if(subForm.type_==lastTopFormType_){
						if(subForm.humanCharaIndex_!=lastTopFormChara_){
							subForm.wait_=5;
						}
					}
				}
			}
			// Coming from a form with id 2, a type-0 SubForm stores the current time in
			// touchInvalidTime_.
			if(lastTopFormId_==2&&subForm.type_==0){
				subForm.touchInvalidTime_=JSystem.CurrentTimeMillis();
			}
			lastTopFormType_=subForm.type_;
			lastTopFormChara_=subForm.humanCharaIndex_;
		}
		lastTopFormId_=formBase.GetId();
	}

	protected override void Updated(){
		AppData appData=AppData.GetInstance();
		appData.PlaySeFinal();
		// Wraps to 0 when it reaches int.MaxValue, so it never goes negative.
		loopCounter_=(loopCounter_+1)%int.MaxValue;
		base.Updated();
	}

	protected override void PreDraw(){
		base.PreDraw();
	}

	protected override void Drawn(){
		base.Drawn();
	}

	protected override bool DoTerminationDialog(){
		Dialog dialog=new Dialog(3,Language.LT("確認",string.Empty));
		dialog.SetText(Language.LT("ゲームを終了します",string.Empty));
		int num=dialog.Show();
		// Only a result of 4 from Show approves termination.
		if(num==4){
			return true;
		}
		return false;
	}
}}
