/*
 * Pairs an event type string with an optional untyped payload, null by default.
 */
using UnityEngine;

public class BaseEvent
{
	public string type;
	public object datas;
	
	public BaseEvent()
	{
		
	}
	
	public BaseEvent(string cusType,object cusObj=null)
	{
		type = cusType;
		datas = cusObj;
	}
	
}
