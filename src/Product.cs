/*
 * Base item with id, level, stack count, sell price and display text, plus subclasses that mark
 * the item kind. Num and CostNum are stored XORed with a random key; OptOut serializes public
 * members, so JSON carries the plain property values and not the masked fields. Subclasses change
 * whether use needs a role and how ids and stacking are set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[JsonObject(MemberSerialization.OptOut)]
public class Product {
    public string id = "";
    public int level = 1;

    /// <summary>
    /// num starts at 1 with key 0, so Num reads 1 until first set; costNum reads 0 the same way.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    
    private int num = 1;
    [Newtonsoft.Json.JsonIgnore]
    
    private int numKey;

    public string icon = "";
    public string name = "";
    public string desc = "";
    public string type;
    public int quality;
    public string attId = "";
    public int attValue = 1;
    public string costId;

    [Newtonsoft.Json.JsonIgnore]
    
    private int costNum;
    [Newtonsoft.Json.JsonIgnore]
    
    private int costNumKey;

    public int vipLimit;

    public bool canStack = true;

    /// <summary>
    /// ProductInfoVC indexes this by type, so every non-armor item's type must be one of these
    /// keys.
    /// </summary>
    public static Dictionary<string, string> TypeNames = new Dictionary<string, string>() {
        {"Food", "食物"},
        {"Special", "特殊"},
        {"Cost", ""},
        {"Gift", "礼包"},
        {"Prop", "道具"},
        {"Armor", "装备" },
    };


    public int Num {
        get { return this.num ^ numKey; }
        set {
            this.numKey = RandomUtil.Rand(0, int.MaxValue);
            this.num = value ^ this.numKey;
        }
    }


    public int CostNum {
        get { return this.costNum ^ costNumKey; }
        set {
            this.costNumKey = RandomUtil.Rand(0, int.MaxValue);
            this.costNum = value ^ this.costNumKey;
        }
    }

    public virtual Product Clone() {
        return (Product)this.MemberwiseClone();
    }

    /// <summary>
    /// Matches items sharing id, level, price and attribute; Num, name and quality are not
    /// compared.
    /// </summary>
    public Boolean isSameAndCost(Product other) {
        return this.id == other.id && this.level == other.level && this.costId == other.costId && this.CostNum == other.CostNum && this.attId == other.attId && this.attValue == other.attValue;
    }

    //限制本次是否可用 客户端不可见
    [Newtonsoft.Json.JsonIgnore]
    
    public ActionState actionState;
    public class ActionState {
        public string name = "购买";
        public Boolean canBuy = true;
    }

    //是否使用到人员
    public virtual bool UseForRole() {
        return false;
    }
}

//货币类
public class Cost : Product {
}

//药物类
public class Food : Product {

    //药物分为人员修炼类 其他类是用在人员身上的 所以需要选择队员 
    public override bool UseForRole() {
        // Only Exp and XiuWei foods need a chosen role; other foods are used directly.
        return this.attId == "Exp" || this.attId == "XiuWei";
    }
}

public class Gift : Product {
    public List<Product> products = new List<Product>();

    public Gift() {
        // Each gift gets its own 32-hex-digit id, so gifts are told apart by id rather than
        // stacked.
        this.id = System.Guid.NewGuid().ToString("N");
        this.type = "Gift";
        this.canStack = false;
    }
}

//道具类
public class Prop : Product {
}

//特殊类
public class Special : Product {
    public Skill skill;
    public string skillPos;
    public int hours;

}
