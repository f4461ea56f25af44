/*
 * Sends one event to three kinds of subscriber: id-keyed Actions, id-keyed Action<object>
 * callbacks, and Unity Components reached by SendMessage with messageReceiverName. Removals are
 * only queued, and the queues are flushed at the start of each onDispatch and before each add.
 * That lets a subscriber unsubscribe during dispatch without breaking the iteration. Each
 * onDispatch runs plain callbacks, then data callbacks, then listeners, passing all of them the
 * same payload. It also prunes callbacks and listeners whose Unity object has been destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//====
public class Dispatcher
{
	protected List<Component> listeners;
	protected List<Component> removeListenerRequests;
	
	protected Dictionary<long, Action> callbacks;
	protected List<long> removeCallbackRequests;
	
	protected Dictionary<long, Action<object>> callbacksWithSenddata;
	protected List<long> removeCallbacksWithSenddataRequests;

	protected string messageReceiverName;

	public Dispatcher(){}
	public Dispatcher(string messageReceiverName_){
		setMessageReceiverName(messageReceiverName_);
	}
	
	public void setMessageReceiverName(string funcName_){
		messageReceiverName = funcName_;
	}
	
	//---
	public void clearAll(){
		if(listeners != null){
			listeners.Clear();
		}
		if(removeListenerRequests != null){
			removeListenerRequests.Clear();
		}
		
		if(callbacks != null){
			callbacks.Clear();
		}
		if(removeCallbackRequests != null){
			removeCallbackRequests.Clear();
		}
		if(callbacksWithSenddata != null){
			callbacksWithSenddata.Clear();
		}
		if(removeCallbacksWithSenddataRequests != null){
			removeCallbacksWithSenddataRequests.Clear();
		}
	}
	//---

	public void onDispatch(){
		// Queued removals take effect here, before anything runs, so an unsubscribe requested
		// during the previous dispatch is honoured for this one.
		removeListenerByRequests();
		removeCallbackByRequests();
		removeCallbackWithSenddataByRequests();
		
		onCallbackProc(null);
		onDispatchProc(null);
	}
	
	public void onDispatch(object sendData_){
		removeListenerByRequests();
		removeCallbackByRequests();
		removeCallbackWithSenddataByRequests();
		
		onCallbackProc(sendData_);
		onDispatchProc(sendData_);		
	}
	//---
	public void addCallback(long id, Action callback){
		removeCallbackByRequests();
		
		if(callbacks == null){
			callbacks = new Dictionary<long, Action>();
		}
		// A duplicate id is ignored, so the first callback registered under an id stays until it
		// is removed.
		if(callbacks.ContainsKey(id) == false){
			callbacks.Add(id, callback);
		}
	}
	
	public void removeCallback(long id){
		addRemoveCallbackRequest(id);
	}
	//---
	protected void addRemoveCallbackRequest(long id){
		if(removeCallbackRequests == null){
			removeCallbackRequests = new List<long>();
		}
		removeCallbackRequests.Add(id);
	}
	

	protected void removeCallbackByRequests(){
		if(callbacks != null && removeCallbackRequests != null && removeCallbackRequests.Count > 0){
			foreach(long id in removeCallbackRequests){
				callbacks.Remove(id);
			}
			removeCallbackRequests.Clear();
		}
	}
	//---
	public void addCallbackWithSenddata(long id, Action<object> callback){
		removeCallbackWithSenddataByRequests();
		
		if(callbacksWithSenddata == null){
			callbacksWithSenddata = new Dictionary<long, Action<object>>();
		}
		if(callbacksWithSenddata.ContainsKey(id) == false){
			callbacksWithSenddata.Add(id, callback);
		}
	}
	
	public void removeCallbackWithSenddata(long id){
		addRemoveCallbackWithSenddataRequest(id);
	}
	
	protected void addRemoveCallbackWithSenddataRequest(long id){
		if(removeCallbacksWithSenddataRequests == null){
			removeCallbacksWithSenddataRequests = new List<long>();
		}
		removeCallbacksWithSenddataRequests.Add(id);
	}
	
	protected void removeCallbackWithSenddataByRequests(){
		if(callbacksWithSenddata != null && removeCallbacksWithSenddataRequests != null && removeCallbacksWithSenddataRequests.Count > 0){
			foreach(long id in removeCallbacksWithSenddataRequests){
				callbacksWithSenddata.Remove(id);
			}
			removeCallbacksWithSenddataRequests.Clear();
		}
	}
	//---

	public void addListener(Component listener_){
		removeListenerByRequests();
		
		if(listeners == null){
			listeners = new List<Component>();
		}
		// Unity's bool conversion rejects null and destroyed components, and duplicates are
		// ignored.
		if(listener_ && !listeners.Contains(listener_)){
			listeners.Add(listener_);
		}
	}
	
	public void removeListener(Component listener_){
		addRemoveListenerRequest(listener_);
	}

	//---
	protected void addRemoveListenerRequest(Component listener_){
		if(removeListenerRequests == null){
			removeListenerRequests = new List<Component>();
		}
		removeListenerRequests.Add(listener_);
	}
	
	protected void removeListenerByRequests(){
		if(listeners != null && removeListenerRequests != null && removeListenerRequests.Count > 0){
			foreach(Component listener_ in removeListenerRequests){
				if(listeners.Contains(listener_)){
					listeners.Remove(listener_);
				}
			}
			removeListenerRequests.Clear();
		}
	}
	
	/// <summary>
	/// Bypasses the queue; if this is called mid-dispatch, the Contains check in onDispatchProc
	/// skips the listener.
	/// </summary>
	public void removeListenerImmediate(Component listener_){
		if(listeners != null && listeners.Contains(listener_)){
			listeners.Remove(listener_);
		}
	}
	
	//---
	List<long> tmpRemoveIDs = new List<long>();	//メモリアロケーションの予防。他機能で、再帰して使うと死ぬかも…(再起は普通しないとおもうけど）
	
	protected void onCallbackProc(object sendData_){
		doCallback();
		doCallbackWithSenddata(sendData_);
	}

	//---
	protected void doCallback(){
		if(callbacks != null && callbacks.Count > 0){
			// Iterates a snapshot of the keys because a callback may add ids, and an add flushes
			// queued removals, so a key can disappear before its turn; the ContainsKey check
			// handles that.
			foreach(long id in new List<long>(callbacks.Keys)){
				if(callbacks.ContainsKey(id) == false){continue;}
				// A null Target means a static method, which always runs; a Target that equals
				// null is a destroyed Unity object, whose id is collected and removed after the
				// loop.
				if(callbacks[id].Target == null || callbacks[id].Target.Equals(null) == false){			
					callbacks[id]();
				}else{
					tmpRemoveIDs.Add(id);
				}
			}

			if(tmpRemoveIDs.Count > 0){
				for(int i = 0; i < tmpRemoveIDs.Count; i++){
					callbacks.Remove(tmpRemoveIDs[i]);
				}
				tmpRemoveIDs.Clear();
			}	
		}
	}
	


	protected void doCallbackWithSenddata(object sendData_){
		if(callbacksWithSenddata != null && callbacksWithSenddata.Count > 0){
			// Uses the same snapshot, liveness and pruning rules as doCallback and shares
			// tmpRemoveIDs, which is emptied after each pass.
			foreach(long id in new List<long>(callbacksWithSenddata.Keys)){
				if(callbacksWithSenddata.ContainsKey(id) == false){continue;}
				if(callbacksWithSenddata[id].Target == null || callbacksWithSenddata[id].Target.Equals(null) == false){			
					callbacksWithSenddata[id](sendData_);
				}else{
					tmpRemoveIDs.Add(id);
				}
			}
			
			if(tmpRemoveIDs.Count > 0){
				for(int i = 0; i < tmpRemoveIDs.Count; i++){
					callbacksWithSenddata.Remove(tmpRemoveIDs[i]);
				}
				tmpRemoveIDs.Clear();
			}
		}
	}
	//---
	
	
	protected bool listenerCheckNull(Component listener_){
		return listener_ == null;
	}
	
	protected void onDispatchProc(object sendData_){
		if(listeners != null && listeners.Count > 0){
		
			// Takes a snapshot so listeners can subscribe or unsubscribe from inside their
			// handlers; the Contains check skips any removed immediately in the meantime.
			Component[] wkListeners = listeners.ToArray();
			foreach(Component listener_ in wkListeners){
				if(listener_ != null && listeners.Contains(listener_)){
					// DontRequireReceiver means a component lacking the named method is skipped
					// without an error.
					listener_.SendMessage(messageReceiverName, sendData_, SendMessageOptions.DontRequireReceiver);
				}
			}	
			// Unity's == null is true for destroyed components, so this drops listeners destroyed
			// since they subscribed.
			listeners.RemoveAll(listenerCheckNull);
		}
	}
}
