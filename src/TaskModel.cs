/*
 * Data for a task and the enemies it involves.
 */
using System.Collections.Generic;
public class TaskModel
{
    public TaskModel()
    {
        // Each task gets a fresh GUID written as 32 hex digits without dashes.
        id = System.Guid.NewGuid().ToString("N");
    }
    public string id;
    public string title;
    public string desc;
    public string srcCity;
    public string srcPlace;
    public string dstCity;
    public string dstPlace;
    public string dstPlaceId;
    public bool isFinish;
    /// <summary>
    /// Items the bag must hold in these amounts for RedModel to mark the task complete.
    /// </summary>
    public List<Product> products = new List<Product>();
    public List<TaskEnemy> enemys = new List<TaskEnemy>();
    public List<Product> rewards = new List<Product>();
}
public class TaskEnemy
{
    public Role role;
    public int num;
    public int cur;
}
