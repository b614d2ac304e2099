using System;
using System.Reflection;

/**
 * this is the root class for all events that might get registered to the event controller.
 * It provides a very basic utility method notify(..), which will call the respective method
 * in a given listener class.
 **/
public class Event {


	public Event() {}

	/**
	 * notify(Listener) takes a listener and finds the right function in it, to call.
	 * if the function can not exist an exception is thrown.
	 * 
	 * The function, everything is mapped too, has a naming convention.
	 * it starts with 'on' and then accepts the class name, but leaves out the marker 'Event'.
	 * A function for the event 'ExampleEvent' would then be 'onExample(ExampleEvent ev)'
	 * All event classes should follow that naming convention.
	 **/
	public void notify(Listener listener) {
		// Throws ApplicationException when the listener lacks the handler, which aborts the rest
		// of submitEvent's loop.
		MethodInfo method = getCorrectMethod(listener);
		method.Invoke(listener, new[]{this});
	}

	/**
	 * use some of that .NET Reflection Magic 
	 **/
	private MethodInfo getCorrectMethod(Listener listener) {
		// Every "Event" in the type name is removed, e.g. GameWonEvent maps to onGameWon.
		string methodName = "on" + this.GetType().Name.Replace("Event", string.Empty);
		MethodInfo method = listener.GetType().GetMethod(methodName);
		// The handler must take exactly one parameter the event can be assigned to; overloads with
		// the same name make GetMethod ambiguous.
		if(method == null || method.GetParameters().Length != 1 || !method.GetParameters()[0].ParameterType.IsAssignableFrom(this.GetType())) {
			throw new ApplicationException("the given listener ("+listener.GetType().Name+") has no method '"+methodName+"("+this.GetType().Name+")'");
		}
		return method;
	}
}
