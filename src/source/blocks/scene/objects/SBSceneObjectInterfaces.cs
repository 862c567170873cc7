/*
 * Declares the contract for an object the scene editor can select, move-track and rotate by an
 * angle delta at a given speed. It also declares the observer notified of object-count changes,
 * level completion, emitted particles, scene start and gravity changes.
 */
using Sce.PlayStation.Core;
using lanritor;

namespace lanritor
{
    public interface ISBSceneObjectEditorTarget
    {
		Vector2 pos {get;}
		void onEditStart();
		void onEditEnd();
		void rotate(float da);
		bool rotateable {get;}    
		float rotationSpeed {get;}
    }
	
    public interface ISBSceneObjectsObserver {
		void objectCountOnSceneChanged(SBSceneObject obj, int count, bool added);
		void levelComplete();
		void particlesEmitted(int count);
		void startScene();
		void changeGravity(Vector2 n);
		void invertGravity();
    }
}
