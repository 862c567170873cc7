/*
 * A static timing profiler that sums wall-clock milliseconds per named point arranged in a parent
 * tree. startProfiling allocates the point array and names every point with its parent. Callers
 * then bracket work with begin and end, which do nothing while profiling is off. Each end of a
 * root point counts one step. When the requested step count is reached, the totals and percentages
 * of each parent are printed and all data is dropped, so profiling can be started again.
 */
using System;

namespace lanritor
{
	public enum PP {
    	COCOS_STEP=0,
    	COCOS_UPDATE,
    	COCOS_RENDER,
    	COCOS_SWAP_BUFFERS,
    	COCOS_SWAP_BUFFERS_POST,
    	GAME_STEP,
    	FLUID_STEP,
    	DDR,
    	COLLISIONS,
    	VISCOSITY,
    	NEIGHBOURS,
    	SB_CHIPMUNK,
    	MEM_CLEAR,
    	END_PARTICLE_COLLISION,
    	ACTIVE_SHAPES,
    	PIXEL_COLLISIONS,
    	PIXEL_RESPONSE,
    	HASH_QUERIES,
    	PARTICLE_2_BODY,
    	ACTIVE_RESPONSE,
    	ACTIVE_CHECK,
    	ACTIVE_HANDLER,
    	RENDERER_UPDATE,
    	SCENE_STEP,
    	CHIPMUNK_STEP,
    	FORCES_STEP,
    	NATURE_STEP,
    	DRAWING,
    	DRAW_GROUND,
    	DRAW_FLUID,
    	DRAW_ATLAS,
    	DRAW_FORCES,
    	UPDATE_POINTS,
    	CALC_MIDDLE_POINTS,
    	CALC_ANGLES,
    	SORT_WEIGHTS,
    	FIND_NEXT,
    	NEIGHBOUR_CHECK,
    	SAVE_NEIGHBOUR,
    	VFP_NEIGHBOUR_CHECK,
    	DDR_SMOTHING,
    	/// <summary>
    	/// Equals the number of real points (41). initProfilePoints writes every index from 0 to
    	/// 40, so startProfiling needs a count of at least this value.
    	/// </summary>
    	PROFILE_POINTS_COUNT
    }
	
	public struct ProfilePoint {
    	public PP pointId;
    	/// <summary>
    	/// Array index of the parent point, or ROOT_POINT for a tree root.
    	/// </summary>
    	public int parentPoint;
    	public int count;
    	public string pointName;
    	/// <summary>
    	/// Time of the most recent begin for this point.
    	/// </summary>
    	public DateTime startTime;
    	/// <summary>
    	/// Accumulated milliseconds across all begin/end pairs.
    	/// </summary>
    	public double totalTime;
	}
	
	public class FXProfiler
	{
		/// <summary>
		/// Marks a root. Ending a point with this parent counts one profiled step.
		/// </summary>
		private static int ROOT_POINT = -1;
	    private static bool isStarted = false;
		
		private static ProfilePoint[] points = null;
		private static int pointsCount = 0;
		private static int stepsToProfile = 0;
		private static int stepsProfiled = 0;
		
		public static bool profilingStarted() {
			return isStarted;
		}
	
		public static void startProfiling(int profilePointsCount, int stepsToProfileCount) {
			// A second start while profiling is running is ignored, and its arguments are not
			// applied.
			if(isStarted) return;
			
			pointsCount = profilePointsCount;
			// A fresh array starts every count and total at zero.
			points = new ProfilePoint[pointsCount];
			
			isStarted = true;
		
    		initProfilePoints();
			
			stepsProfiled = 0;
			stepsToProfile = stepsToProfileCount;
			
    		Console.WriteLine("profiling...");
		}
		
		static void initProfilePoints()
		{
		    // The array index is the enum value. Only the third argument sets a point's parent,
		    // and the printed percentages are relative to that parent.
		    rootProfilePointInit(PP.COCOS_STEP, "cocos_step");
		    profilePointInit(PP.COCOS_UPDATE, "update", PP.COCOS_STEP);
		    profilePointInit(PP.COCOS_RENDER, "render", PP.COCOS_STEP);
		    profilePointInit(PP.COCOS_SWAP_BUFFERS, "swap_buf", PP.COCOS_STEP);
		    profilePointInit(PP.COCOS_SWAP_BUFFERS_POST, "post_swap", PP.COCOS_STEP);
	
		    profilePointInit(PP.GAME_STEP, "game_step", PP.COCOS_UPDATE);
		      profilePointInit(PP.FLUID_STEP, "fluid", PP.GAME_STEP);
		        profilePointInit(PP.DDR, "ddr", PP.FLUID_STEP);
		        profilePointInit(PP.COLLISIONS, "collisions", PP.FLUID_STEP);
		        profilePointInit(PP.VISCOSITY, "viscosity", PP.FLUID_STEP);
		        profilePointInit(PP.NEIGHBOURS, "neighbours", PP.FLUID_STEP);
		        profilePointInit(PP.DDR_SMOTHING, "ddr smoothing", PP.FLUID_STEP);
	
		      profilePointInit(PP.SB_CHIPMUNK, "sb_collisions", PP.COLLISIONS);
		        profilePointInit(PP.MEM_CLEAR, "mem_clear", PP.SB_CHIPMUNK);
		        profilePointInit(PP.END_PARTICLE_COLLISION, "end_particle_cols", PP.SB_CHIPMUNK);
		        profilePointInit(PP.ACTIVE_SHAPES, "active_shapes", PP.SB_CHIPMUNK);
		        profilePointInit(PP.PIXEL_COLLISIONS, "pixel_collisions", PP.SB_CHIPMUNK);
		          profilePointInit(PP.PIXEL_RESPONSE, "pixel_response", PP.PIXEL_COLLISIONS);
		        profilePointInit(PP.HASH_QUERIES, "hash_queries", PP.ACTIVE_SHAPES);
		          profilePointInit(PP.PARTICLE_2_BODY, "particle_2_body", PP.HASH_QUERIES);
		            profilePointInit(PP.ACTIVE_RESPONSE, "active_response", PP.PARTICLE_2_BODY);
		            profilePointInit(PP.ACTIVE_CHECK, "active_check", PP.ACTIVE_RESPONSE);
		            profilePointInit(PP.ACTIVE_HANDLER, "active_handler", PP.PARTICLE_2_BODY);
	
		      profilePointInit(PP.RENDERER_UPDATE, "renderer update", PP.GAME_STEP);
		      profilePointInit(PP.SCENE_STEP, "scene step", PP.GAME_STEP);
		        profilePointInit(PP.CHIPMUNK_STEP, "chipmunk step", PP.SCENE_STEP);
		        profilePointInit(PP.FORCES_STEP, "forces step", PP.SCENE_STEP);
		        profilePointInit(PP.NATURE_STEP, "nature step", PP.SCENE_STEP);
	
		    profilePointInit(PP.DRAWING, "drawing", PP.GAME_STEP);
		      profilePointInit(PP.DRAW_GROUND, "draw ground", PP.DRAWING);
		      profilePointInit(PP.DRAW_FLUID, "draw fluid", PP.DRAWING);
		        profilePointInit(PP.UPDATE_POINTS, "update draw data", PP.DRAW_FLUID);
		          profilePointInit(PP.CALC_MIDDLE_POINTS, "calc mpoints", PP.UPDATE_POINTS);
		            profilePointInit(PP.CALC_ANGLES, "calc angles", PP.NEIGHBOURS);
		            profilePointInit(PP.SORT_WEIGHTS, "sort weights", PP.NEIGHBOURS);
		            profilePointInit(PP.FIND_NEXT, "find next", PP.NEIGHBOURS);
		            profilePointInit(PP.NEIGHBOUR_CHECK, "nbr check", PP.NEIGHBOURS);
		            profilePointInit(PP.VFP_NEIGHBOUR_CHECK, "vfp nbr check", PP.NEIGHBOURS);
		            profilePointInit(PP.SAVE_NEIGHBOUR, "save nbr", PP.NEIGHBOURS);
		      profilePointInit(PP.DRAW_ATLAS, "draw atlas", PP.DRAWING);
		      profilePointInit(PP.DRAW_FORCES, "draw forces", PP.DRAWING);
		}
	
		static void endProfiling() {
			// Dropping the array makes every later begin, end and profilePointCount a no-op until
			// profiling is started again.
			points = null;
			isStarted = false;
		}
		
		static int profilePointCount(PP pointId)
		{
		    if(!isStarted)
		        return 0;
		    // The number of begin calls made for this point.
		    return points[(int)pointId].count;
		}
	
		static void rootProfilePointInit(PP pointId, string name)
		{
		    profilePointInit(pointId, name, ROOT_POINT);
		}
	
		static void profilePointInit(PP pointId, string name, PP parentPoint)
		{
		    profilePointInit(pointId, name, (int)parentPoint);
		}
	
		static void profilePointInit(PP pointId, string name, int parentPoint)
		{
		    points[(int)pointId].pointName = name;
		    points[(int)pointId].parentPoint = parentPoint;
		    points[(int)pointId].totalTime = 0;
		    points[(int)pointId].startTime = DateTime.Now;
		}
	
		public static void begin(PP point)
		{
		    if(!isStarted) return;
	
		    int pointId = (int)point;
		    // Overwrites the start time, so a point must be ended before it is begun again or the
		    // earlier start is lost.
		    points[pointId].startTime = DateTime.Now;
		    points[pointId].count++;
		}
	
		public static void end(PP point)
		{
		    if(!isStarted) return;
	
		    int pointId = (int)point;
		    // Adds the milliseconds elapsed since this point's most recent begin.
		    points[pointId].totalTime += (DateTime.Now.Subtract(points[pointId].startTime).TotalMilliseconds);
		    
		    if(points[pointId].parentPoint==ROOT_POINT) {
				stepsProfiled++;
				
				// For example, startProfiling(41, 100) prints and stops on the 100th
				// end(PP.COCOS_STEP), since that is the only point declared as a root.
				if(stepsProfiled >= stepsToProfile) {
					printProfileData();
					endProfiling();
				}
		    }
		}
	
		static void printProfileData()
		{
		    if(!isStarted) return;
	
		    for (int i = 0; i < pointsCount; i++) {
		        ProfilePoint point = points[i];
		        // Skips points that recorded no time, meaning less than one nanosecond expressed
		        // in milliseconds.
		        if (point.totalTime < 0.000001 ) continue;
		        if (point.parentPoint != ROOT_POINT) {
		            ProfilePoint parentPoint = points[point.parentPoint];
		            // Truncated to a whole percent. For example, 250 ms under a 1000 ms parent
		            // prints as 0.25s 25%.
		            int percent = (int)(point.totalTime/parentPoint.totalTime * 100);
		            Console.WriteLine("{0} [{1}] -> {2:F2}s {3}% of {4}",
		                                point.pointName,
		                                point.count,
		                                point.totalTime * 0.001,
		                                percent,
		                                parentPoint.pointName);
		        }
		        else {
		            // Roots have no parent, so only the name, count and seconds are printed.
		            Console.WriteLine("{0} [{1}] -> {2:F2}s", point.pointName, point.count, point.totalTime * 0.001);
		        }
		    }
		}
	}
}
