/*
 * Owns every object of a level and routes player input and game-loop calls to them. The
 * constructor reads the SVG document: children of the "objects" group become fixed scene objects,
 * while images under "inventory" become editable objects kept off scene and counted per type in
 * objectsCount. SVG names and type attributes are turned into class names by reflection, and
 * volumes are also gathered in a separate list whose fill state decides level completion in step.
 * Touch handlers pick, select, drag, rotate through the shared SBSceneObjectEditor, tap or remove
 * objects, and getState and onLevelLoaded save and restore the player's placements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LANRITORLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Polenter.Serialization;
using Color = Sce.PlayStation.Core.Graphics.Color;
using Rectangle = Sce.PlayStation.Core.Rectangle;

namespace lanritor
{
    public class SBSceneObjects
    {
        public ISBSceneObjectsObserver observer;
        /// <summary>
        /// Every object of the level, scene and inventory alike; objectOnTop reorders it by moving
        /// the last selected or placed object to index 0.
        /// </summary>
        public List<SBSceneObject> objects;
        /// <summary>
        /// Volumes found while loading; step sums their counts and tests whether all of them are
        /// full.
        /// </summary>
        public List<SBSceneObject> volumes;
        public SBSceneObjectEditor _editor;
        
        /// <summary>
        /// Per type, indexed by sbSceneObjectType, how many inventory objects are available but not
        /// on scene; placing one decrements it and removing one increments it.
        /// </summary>
        public int[] objectsCount;
        /// <summary>
        /// Icon sprite name per inventory type: the image path plus "_icon". When a type appears
        /// several times the last image wins.
        /// </summary>
        public string[] objectsIcons;
        
        public bool coloredOil;
        public bool multipleOilColors;

        public SBSceneObject selectedObject = null;
        public SBSceneObject startTouchObject = null;
     
        bool _editorTouches;
        /// <summary>
        /// Set by any touchesMoved and read in touchesEnded to tell a tap from a drag.
        /// </summary>
        bool _dragTouch;
     
        /// <summary>
        /// Captured in touchesBegan before the selection changes, so touchesEnded knows whether
        /// something was selected when the finger went down.
        /// </summary>
        bool _hasSelectedObjectWhenTouchStarted;
        
        public bool enableEmitterAndObjectsRemoving = true;
        
        /// <summary>
        /// Sum of goalCount over all volumes, built during loading; totalCurrentCount is the sum of
        /// volume counts, rebuilt on each step.
        /// </summary>
        public int totalGoalCount;
        public int totalCurrentCount;
        
        /// <summary>
        /// Number of objects loaded from the inventory and objects groups; both are only set during
        /// construction.
        /// </summary>
        public int inventoryObjectsCount;
        public int sceneObjectsCount;
        
        public SBEyeManager eyeManager;
        
        /// <summary>
        /// Static counter shared by all instances; each new selection stamps the object with the
        /// next value.
        /// </summary>
        static int SelectStamp = 0;
        
        public SBSceneObjects(FXSvgDoc doc, SBChipmunkSpace chipmunk, SBLevelData levelData)
        {
            this.objects = new List<SBSceneObject>();
            this.volumes = new List<SBSceneObject>();
            _editor = new SBSceneObjectEditor();
            this.objectsCount = new int[(int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM];
            this.objectsIcons = new string[(int)sbSceneObjectType.SB_SCENE_OBJECTS_NUM];
            this.coloredOil = false;
            this.multipleOilColors = false;
            selectedObject = null;

            // Resets the shared z counters for the new level before any object is created.
            SETTINGS.NEXT_INVENTORY_Z = SETTINGS.INVENTORY_Z_INITIAL;
            
            eyeManager = new SBEyeManager();
            SETTINGS.NEXT_CUSTOM_OBJECTS_Z = SETTINGS.CUSTOM_OBJECTS_Z_MIN;
            
            // Colorant ids are handed out in load order from 1: the first colorant gets 1, the
            // second gets 2.
            int colorantId = 1;
            
            SBShared.Shared().fluidRenderer.avoidLongLinks = false;
            
            FXSvgNode objGroup = doc.childById ("objects");
            if (objGroup != null)
            {
                foreach (var node in objGroup.children)
                {
                    SBSceneObject obj = null;
                    Vector2 positionOnScene = Vector2.Zero;
                    
                    FXSvgImage img = node as FXSvgImage;
                    if (img != null)
                    {
                        obj = this.objectFromImage(img, chipmunk);
                        // Images give their top-left rect, so the object is placed at the centre:
                        // origin (100, 40) with size 60 × 20 gives (130, 50).
                        positionOnScene = Vector2.Add(img.rect.origin, new Vector2(img.rect.width*0.5f, img.rect.height*0.5f));
                    }
                    
                    FXSvgGroup group = node as FXSvgGroup;
                    if (group != null)
                    {
                        obj = this.objectFromGroup(group, chipmunk, levelData);
                        // Groups and paths know their position after init, so obj.pos is used.
                        positionOnScene = obj.pos;
                    }
                    
                    FXSvgPath path = node as FXSvgPath;
                    if (path != null)
                    {
                        obj = this.objectFromPath(path, chipmunk);
                        positionOnScene = obj.pos;
                    }
                    
                    if (obj != null)
                    {
                        // Scene objects are placed immediately, marked non-editable and never
                        // counted in objectsCount.
                        obj.addToSceneAt(positionOnScene, true);
                        obj.editable = false;
                        this.objects.Add(obj);
                        sceneObjectsCount++;
                        
                        SBColorant colorant = obj as SBColorant;
                        if (colorant != null) {
                            colorant.colorantID = (uint)colorantId++;
                            
                            if (colorant.color != fgColor.FG_BLACK)
                                coloredOil = true;

                            // multipleOilColors needs a colorant other than black and red;
                            // coloredOil needs any non-black one.
                            if (colorant.color != fgColor.FG_BLACK && colorant.color != fgColor.FG_RED)
                                multipleOilColors = true;
                        }
                        
                        // Any teleporter turns on avoidLongLinks in the fluid renderer for the
                        // whole level; it was set to false above.
                        if ((obj as SBTeleporter) != null)
                        {
                            SBShared.Shared().fluidRenderer.avoidLongLinks = true;
                        }
                    }
                }
            }
            
            // Runs after all scene objects exist but before the inventory is appended, so at call
            // time the list holds only scene objects.
            eyeManager.objectsLoaded(objects);

            foreach(var obj in objects) obj.objectsLoaded(objects);
         
            FXSvgNode inventoryGroup = doc.childById ("inventory");
            if (inventoryGroup != null)
            {
                foreach (var node in inventoryGroup.children)
                {
                    FXSvgImage img = node as FXSvgImage;
                    if (img != null)
                    {
                        SBSceneObject obj = objectFromImage (img, chipmunk);
                        if (obj != null)
                        {
                            obj.editable = true;
                            // Inventory objects start off scene; addObjectToScene later places
                            // them one at a time.
                            obj.removeFromScene();

                            objectsCount[(int)obj.type]++;
                            objectsIcons[(int)obj.type] = img.path+"_icon";

                            this.objects.Add(obj);
                            inventoryObjectsCount++;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds a class name from the image path by splitting on '_' and capitalising each piece,
        /// so "gravity_button" becomes lanritor.SBGravityButton. A matching definition takes
        /// precedence; otherwise "volume", "audio" and "music" prefixes are handled, and any other
        /// name yields null.
        /// </summary>
        private SBSceneObject objectFromImage(FXSvgImage img, SBChipmunkSpace chipmunk)
        {
            string name = img.path;
            
            SBObjectDefinition objDef = SBShared.Shared().definitions.forName(name);
            SBSceneObject objToReturn = null;
            
            string[] nameComponents = name.Split ('_');
            
            StringBuilder TypeName = new StringBuilder( "SB" );
            foreach( string s in nameComponents )
            {
                TypeName.Append( Char.ToUpper( s[ 0 ] ) );
                TypeName.Append( s.Substring( 1 ) );
            }
            
            Type type = Type.GetType( String.Format( "lanritor.{0}", TypeName ));
            
            if (objDef != null)
            {
                objToReturn = (SBSceneObject)Activator.CreateInstance( type );
                objToReturn.initWithImage (img, objDef, chipmunk);
            }
            else if (name.StartsWith("volume"))
            {
                SBVolume vol = (SBVolume)Activator.CreateInstance( type );
                vol.initWithImage (img, chipmunk);
                // Volumes end up in both lists: here in volumes, and through the constructor in
                // objects. Their goal counts add up in totalGoalCount.
                this.volumes.Add (vol);
                totalGoalCount += vol.goalCount;
                
                objToReturn = vol;
            }
            else if (name.StartsWith("audio"))
            {
                // Audio names drop the first piece: "audio_foo_bar" maps to SBFooBar.
                TypeName = new StringBuilder( "SB" );
                for( int i = 1; i < nameComponents.Length; ++i ) {
                    string s = nameComponents[i];
                    TypeName.Append( Char.ToUpper( s[ 0 ] ) );
                    TypeName.Append( s.Substring( 1 ) );
                }
                
                type = Type.GetType( String.Format( "lanritor.{0}", TypeName ));
                
                objToReturn = (SBSceneObject)Activator.CreateInstance( type );
                objToReturn.initWithImage (img, chipmunk);
            }
            else if (name.StartsWith("music"))
            {
                // Music uses the second piece of the name as its music name.
                objToReturn = new SBMusic();
                ((SBMusic)objToReturn).initWithMusicName(nameComponents[1], img, chipmunk);
            }
            
            if (objToReturn != null) {
                // The SVG rotation attribute is in degrees, and objects are rotated in radians.
                if (img.hasAttribute("rotation"))
                    objToReturn.rotate(CCMath.DegreesToRadians(img.floatAttributeValue("rotation", 0.0f)));
                
                // container is set on every object built here so it can reach observer and the
                // object list.
                objToReturn.container = this;
            }
            
            return objToReturn;
        }
        
        /// <summary>
        /// A group with a type attribute is mapped to a class by typeFromString; one without
        /// becomes an SBCustomObject, the only case that receives levelData.
        /// </summary>
        private SBSceneObject objectFromGroup(FXSvgGroup group, SBChipmunkSpace chipmunk, SBLevelData levelData)
        {
            SBSceneObject objToReturn;
            if (group.hasAttribute("type"))
            {
                Type type = typeFromString (group.attributeValue("type"));
                
                objToReturn = (SBSceneObject)Activator.CreateInstance( type );
                objToReturn.initWithGroup (group, chipmunk);
            }
            else
            {
                objToReturn = new SBCustomObject();
                objToReturn.initWithGroup(group, chipmunk, levelData);
            }
            
            if (objToReturn != null)
                objToReturn.container = this;
            
            return objToReturn;
        }
        
        private SBSceneObject objectFromPath(FXSvgPath path, SBChipmunkSpace chipmunk)
        {
            SBSceneObject objToReturn;

            string type = path.attributeValue("type");
            
            Type TypeObj = typeFromString(type);
            
            // A type that starts or ends with "volume" is treated as a volume, registered in
            // volumes and counted toward totalGoalCount.
            if (type.StartsWith("volume") || type.EndsWith("volume")) {
                SBVolume vol = (SBVolume)Activator.CreateInstance( TypeObj );
                vol.initWithPath(path, chipmunk);
                
                this.volumes.Add (vol);
                totalGoalCount += vol.goalCount;
                
                objToReturn = vol;
            } else {
                objToReturn = (SBSceneObject)Activator.CreateInstance( TypeObj );
                objToReturn.initWithPath(path, chipmunk);
            }
            
            if (objToReturn != null)
                objToReturn.container = this;
            
            return objToReturn;
        }
        
        /// <summary>
        /// Same naming rule as objectFromImage: "circle_wind_1" becomes lanritor.SBCircleWind1.
        /// </summary>
        private static Type typeFromString(string str)
        {
            string[] nameComponents = str.Split ('_');
            
            StringBuilder TypeName = new StringBuilder( "SB" );
            foreach( string s in nameComponents )
            {
                TypeName.Append( Char.ToUpper( s[ 0 ] ) );
                TypeName.Append( s.Substring( 1 ) );
            }
            
            return Type.GetType( String.Format( "lanritor.{0}", TypeName ));
        }
        
        /// <summary>
        /// Places the first off-scene object of the given type in objects, selects it, brings it
        /// and the editor ring to the top, and reports the remaining count to the observer. Returns
        /// null when every object of that type is already on scene.
        /// </summary>
        public SBSceneObject addObjectToScene(sbSceneObjectType type, Vector2 pos)
        {
            for (int i = 0; i < objects.Count; ++i)
            {
                SBSceneObject obj = objects[i];
                if (obj.type != type || obj.onScene)
                    continue;
                
                unselectAll();
                obj.addToSceneAt(pos);
                
                _editor.onTop (SETTINGS.NEXT_INVENTORY_Z);
                this.objectOnTop (obj, i);
                
                selectedObject = obj;
                _editor.attachTo (obj);
                
                // Example: with 3 available, placing one leaves 2, which is passed to the
                // observer.
                objectsCount[(int)type]--;
                observer.objectCountOnSceneChanged(obj, objectsCount[(int)type], true);

                return obj;
            }
            return null;
        }
        
        /// <summary>
        /// Appends a newly built object and places it at its sprite position, or at the origin when
        /// it has no sprite. The count is raised before placing and lowered after, so objectsCount
        /// ends unchanged.
        /// </summary>
        public void addNewObjectToScene(SBSceneObject obj)
        {
            obj.container = this;

            obj.editable = true;
            objectsCount[(int)obj.type]++;
            
            objects.Add (obj);
            

            Vector2 pos = Vector2.Zero;
            if (obj.sprite != null)
                pos = obj.sprite.position;
            
            obj.addToSceneAt (pos);
            objectsCount[(int)obj.type]--;
            
            // It was appended last, so its index is Count - 1.
            this.objectOnTop (obj, (objects.Count-1));
            
            selectedObject = obj;
            _editor.attachTo (obj);
        }
        
        /// <summary>
        /// Touch priority: the editor ring of a selected object, then the selected object itself
        /// when the touch is within moveRadius of its centre, then the nearest editable or tapable
        /// object containing the point. Returns whether any object was hit, even one that cannot be
        /// selected.
        /// </summary>
        public bool touchesBegan(Vector2 pos)
        {
            _editorTouches = false;
            startTouchObject = null;
            
            _dragTouch = false;
            _hasSelectedObjectWhenTouchStarted = selectedObject != null;
            
            if (selectedObject != null && _editor.touchesBegan(pos)) {
                this._editorTouches = true;
                return true;
            }
            
            int idx = -1;
            
            SBSceneObject obj;
            if (selectedObject != null && FXGeometry.PointInCircle(pos, selectedObject.pos, _editor.moveRadius)) {
                // idx stays -1 on this path; selectObject uses the index only when the object
                // differs from selectedObject, which cannot happen here.
                obj = selectedObject;
            } else {
                obj = this.getNearestObject(pos, out idx);
            }
            
            bool selected = false;
            
            if (obj != null)
            {
                startTouchObject = obj;
                startTouchObject.onStartTouch(pos);
                
                selected = this.selectObject(obj, idx, pos);
            }
            
            // Touching a non-editable object or empty space drops the current selection.
            if (!selected)
                this.unselectAll();
            
            return obj != null;
        }
        
        /// <summary>
        /// Only editable objects can be selected. A new selection stamps the object, attaches the
        /// editor and moves both to the top; touching the already selected object skips that and
        /// only calls onSelect.
        /// </summary>
        bool selectObject(SBSceneObject obj, int objIndex, Vector2 pos)
        {
            if (obj.editable)
            {
                if (selectedObject != obj)
                {
                    this.unselectAll();

                    this.selectedObject = obj;
                    this.selectedObject.lastSeletedStamp = SelectStamp++;
                    
                    _editor.attachTo(obj);
                    
                    this._editor.onTop (SETTINGS.NEXT_INVENTORY_Z);
                    this.objectOnTop (obj, objIndex);
                }
                
                selectedObject.onSelect(pos);
                
                return true;
            }
            else
                return false;
        }
        
        public bool selectGivenObject(SBSceneObject obj)
        {
            if (obj.editable && obj.onScene)
            {
                for (int i = 0; i < objects.Count; i++) {
                    if (obj == objects[i]) {
                        // The index is looked up so objectOnTop swaps the right slot.
                        this.selectObject(obj, i, obj.pos);
                        return true;
                    }
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Picks the editable on-scene object, other than the current one, with the smallest
        /// selection stamp, that is the least recently selected. Example: stamps 3 and 7 give the
        /// object stamped 3. With no candidate the selection is cleared.
        /// </summary>
        public void selectNextInventoryObject()
        {
            SBSceneObject newSelect = null;
            int newIndex = 0;
            int minSeletStamp = Int32.MaxValue;
            
            for (int i = 0; i < objects.Count; i++)
            {
                SBSceneObject obj = objects[i];

                if (obj.editable && obj.onScene && obj != selectedObject) {
                    if (obj.lastSeletedStamp < minSeletStamp) {
                        minSeletStamp = obj.lastSeletedStamp;
                        newSelect = obj;
                        newIndex = i;
                    }
                }
            }

            if (newSelect != null)
                this.selectObject(newSelect, newIndex, newSelect.pos);
            else
                this.unselectAll();
        }
        
        /// <summary>
        /// Nearest by distance to the object's centre among editable or tapable objects whose shape
        /// contains the point, skipping the selected object. Ties keep the earlier list entry, so
        /// an object moved to index 0 wins; objectIdx is -1 when nothing matches.
        /// </summary>
        public SBSceneObject getNearestObject(Vector2 pos, out int objectIdx)
        {
            objectIdx = -1;
            
            float minDist = Single.MaxValue;
            SBSceneObject res = null;
            for (int i = 0; i < objects.Count; ++i)
            {
                var obj = objects[i];
                if ((obj.editable || obj.tapable) && obj != selectedObject && obj.objectContainsPoint(pos))
                {
                    float d = Vector2.Distance (pos, obj.pos);
                    if (d < minDist)
                    {
                        res = obj;
                        objectIdx = i;
                        minDist = d;
                    }
                }
            }
            
            return res;
        }
        
        public bool touchesMoved(Vector2 pos, ImageRect removeZone)
        {
            _dragTouch = true;
            
            if (selectedObject != null)
            {
                // A drag that began on the editor ring rotates the object instead of moving it.
                if (this._editorTouches) {
                    _editor.touchesMoved(pos);
                    return true;
                }

                selectedObject.moveTo(pos, false);
                _editor.update();
                
                // Removal fires only on the move that enters removeZone, with the position inside
                // and the previous position outside, so it happens once per entry.
                if (CCMath.pointInRect(removeZone, selectedObject.pos) &&
                    !CCMath.pointInRect(removeZone, selectedObject.prevPos))
                {
                    this.removeSelectedFromScene();
                    return true;
                }
            }
            else
            {
                // With no selection, the touched object gets stop and start touch calls as the
                // finger leaves and re-enters it.
                if (startTouchObject != null)
                {
                    if (!startTouchObject.objectContainsPoint(pos))
                        startTouchObject.onStopTouch(pos);
                    else
                        startTouchObject.onStartTouch(pos);
                }
            }
            
            return false;
        }
        
        public bool touchesEnded(Vector2 pos)
        {
            if (startTouchObject != null)
            {
                // A tap reaches the start object only if the finger lifts inside it; _dragTouch
                // tells it whether the finger moved.
                if (startTouchObject.objectContainsPoint(pos))
                {
                    startTouchObject.onStopTouch(pos);
                    startTouchObject.onTap(pos, _dragTouch);
                }
            }
            
            if (selectedObject != null)
            {
                if (this._editorTouches) {
                    _editor.touchesEnded(pos);
                }
                
                // A still tap while something was already selected goes to a tapable object under
                // the finger other than the selected one, and the selection is cleared first.
                if (!_dragTouch && _hasSelectedObjectWhenTouchStarted)
                {
                    int idx;
                    SBSceneObject obj = getNearestObject(pos, out idx);
                    if (obj != null)
                    {
                        if (obj.tapable)
                        {
                            unselectAll();
                            obj.onTap(pos, _dragTouch);
                        }
                    }
                }
            }
            
            // Per-touch state is cleared here; _dragTouch and the start flag are reset in
            // touchesBegan.
            _editorTouches = false;
            startTouchObject = null;
            
            return false;
        }
        
        public void onDoubleTap(Vector2 pos)
        {
            if (selectedObject != null)
                selectedObject.onDoubleTap (pos);
        }
        
        public void onRotate(float da)
        {
            // Zero rotations are dropped.
            if (selectedObject != null && da != 0.0f)
                selectedObject.rotate (da);
        }
        
        /// <summary>
        /// Play-time taps go to the nearest editable on-scene object containing the point; unlike
        /// getNearestObject, the selection is not considered.
        /// </summary>
        public bool runTimeTouchesBegan(Vector2 pos)
        {
            SBSceneObject sObj = null;
            float minDist = Single.MaxValue;
            
            foreach(SBSceneObject obj in objects)
            {
                if (obj.editable && obj.onScene && obj.objectContainsPoint(pos))
                {
                    float d = Vector2.Distance (pos, obj.pos);
                    if (d < minDist)
                    {
                        sObj = obj;
                        minDist = d;
                    }
                }
            }
            
            if (sObj != null)
            {
                sObj.runTimeTap(pos);
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Swaps obj with whatever is at index 0, so the previous front object takes obj's old
        /// slot. obj's sprite is then re-added to the atlas at NEXT_INVENTORY_Z so it draws above
        /// the others.
        /// </summary>
        private void objectOnTop(SBSceneObject obj, int i)
        {
            SBSceneObject switchWith = objects[0];

            objects[i] = switchWith;
            objects[0] = obj;

            if (obj.sprite != null)
            {
                SBShared.Shared().atlas.RemoveChild(obj.sprite, false);
                SBShared.Shared().atlas.AddChild(obj.sprite, SETTINGS.NEXT_INVENTORY_Z);
            }

            obj.onTop();
        }
        
        /// <summary>
        /// Expects a current selection, and does nothing when enableEmitterAndObjectsRemoving is
        /// false. The object goes back to inventory, so its type count rises and the observer
        /// receives the new count.
        /// </summary>
        public void removeSelectedFromScene()
        {
            if (this.enableEmitterAndObjectsRemoving)
            {
                selectedObject.removeFromScene();
                int typeIndex = (int)(selectedObject.type);
                
                objectsCount[typeIndex]++;
                observer.objectCountOnSceneChanged(selectedObject, objectsCount[typeIndex], false);
                
                unselectAll();
            }
        }
        
        /// <summary>
        /// Returns every placed editable object to inventory, with one observer call per object;
        /// fixed scene objects stay.
        /// </summary>
        public void removeAllFromScene()
        {
            foreach(SBSceneObject obj in objects)
            {
                if (obj.onScene && obj.editable) {
                    obj.removeFromScene();
                    int typeIndex = (int)(obj.type);
                    objectsCount[typeIndex]++;
                    observer.objectCountOnSceneChanged(obj, objectsCount[typeIndex], false);
                }
            }
            
            unselectAll();
        }
        
        public void unselectAll()
        {
            _editor.detach();
            selectedObject = null;
        }
        
        /// <summary>
        /// Order per frame: editor animation, eyes, then each on-scene object. Afterwards
        /// totalCurrentCount is rebuilt from the volumes.
        /// </summary>
        public void step(float dt, Fluid fluid)
        {
            _editor.step(dt);
            
            eyeManager.step(dt, fluid);
            
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.step(dt, fluid);
            
            int prevAmount = totalCurrentCount;

            totalCurrentCount = 0;
            // A level without volumes never completes; with volumes, every one of them must report
            // full.
            bool complete = volumes.Count > 0;
            foreach (SBSceneObject sobj in this.volumes)
            {
                SBVolume vol = (SBVolume)sobj;
                if (!vol.isFull(fluid))
                    complete = false;
                
                totalCurrentCount += vol.count;
            }
            
            // Receives the change since the previous step, which can be zero or negative.
            SBAchievements.checkFeedAchievements(totalCurrentCount - prevAmount);
            
            // Called on every step for as long as all volumes stay full.
            if (complete) observer.levelComplete();
        }
        
        public void actionStart()
        {
            // The selection is cleared when the action starts, so no editor stays attached during
            // play.
            this.unselectAll();
            
            eyeManager.setPriorityViewPoint(Vector2.Zero);
            
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.actionStart();
        }
        
        public void actionStop()
        {
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.actionStop();
        }
        
        public void onExit()
        {
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.onExit();
        }
        
        public void onEnter()
        {
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.onEnter();
        }
        
        public void onPause()
        {
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.onPause();
        }
        
        public void onResume()
        {
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.onResume();
        }
        
        public void onSoundOff(bool soundOff)
        {
            foreach(SBSceneObject obj in objects)
                if (obj.onScene)
                    obj.onSoundOff(soundOff);
        }
        
        /// <summary>
        /// Only editable on-scene objects, the player's placements, are saved.
        /// </summary>
        public SBUserStateBeforeExit getState()
        {
            SBUserStateBeforeExit state = new SBUserStateBeforeExit();
            
            foreach (SBSceneObject obj in objects)
            {
                if (obj.editable && obj.onScene)
                    state.addElement(new SBSceneObjectState(obj));
            }
                
            return state;
        }
        
        /// <summary>
        /// Replays saved placements through addObjectToScene, so each one uses up an inventory
        /// object of its type, and entries with no free object of that type are skipped. Rotation
        /// is applied after placing.
        /// </summary>
        public void onLevelLoaded(SBUserStateBeforeExit state)
        {
            if (state == null || state.elements == null)
                return;
            
            foreach (SBSceneObjectState el in state.elements)
            {
                SBSceneObject obj = this.addObjectToScene(el.type, new Vector2(el.X, el.Y));
                if (obj != null)
                    obj.rotate(el.rotation);
            }
        }
        
        public void draw()
        {
            // Debug outline of each on-scene object's radius.
            foreach (SBSceneObject obj in objects)
                if (obj.onScene)
                    SBChipmunkHelpers.drawCircle(obj.pos, obj._radius);
        }
    }
}
