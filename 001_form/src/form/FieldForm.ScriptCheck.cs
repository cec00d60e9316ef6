/*
 * Checks whether any script_ entry's leading int array starts with scriptId.
 */
using UnityEngine;

namespace form
{
	public partial class FieldForm : MyFormBase
	{
		public bool CheckFieldScript(int scriptId){
			for(int i = 0;i < script_.Size();i++){
				object[] obj = (object[])script_.ElementAt(i);
				int[] intObj = (int[])obj[0];
				if(intObj[0] == scriptId){
					return true;
				}
			}
			// Reached when no entry matches, including when script_ is empty.
			return false;
		}
	}
}
