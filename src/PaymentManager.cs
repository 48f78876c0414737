/*
 * Starts third-party purchases for Lua: BuyProduct turns a Lua parameter table into PayParams and
 * passes the Lua callback, wrapped, to ThirdPartyManager.Pay.
 */
using UnityEngine;
using SimpleJSON;
using LuaInterface;
using System;
using Debuger;
using System.Reflection;

public class PaymentManager : MonoBehaviour
{
    private LuaFunction purchaseFunc;

    #region API

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RequestProductData(LuaTable productIDsTable)
    {
    }

    public void BuyProduct(LuaTable payParamsTable, LuaFunction func)
    {
        // The Lua function gets only the success flag when no order data comes back; otherwise it
        // gets success followed by orderSN, orderPrice and extraInfo.
        ThirdPartyPayCallback cb = delegate(bool success, OrderData? orderData)
                                    {
                                        Debug.Log("===>>> BuyProduct callback success" + success);
                                        if (orderData == null)
                                        {
                                            func.Call(success);
                                        }
                                        else
                                        {
                                            func.Call(success, orderData.Value.orderSN, orderData.Value.orderPrice, orderData.Value.extraInfo);
                                        }
                                    };

        Func<string, string> getParam = delegate(string key)
        {
            // A key absent from the table yields null; any present value is stored as its ToString
            // text.
            return payParamsTable[key] != null ? payParamsTable[key].ToString() : null;
        };

        PayParams payParams = new PayParams();
        object pObj = payParams;
        Type type = payParams.GetType();
        // Each public field of PayParams is filled from the table entry with exactly the same
        // name, so renaming a field changes which Lua key it reads.
        FieldInfo[] fieldInfo = type.GetFields();
        for (int i = 0; i < fieldInfo.Length; ++i)
        {
            string key = fieldInfo[i].Name;
            fieldInfo[i].SetValue(pObj, getParam(key));
            DebugEx.LogFormatted("set key {0} with value: {1}", key, getParam(key));
        }
        // Reflection writes into the boxed copy held in pObj, so if PayParams is a struct, this
        // cast back is what carries the values into payParams.
        payParams = (PayParams)pObj;

        ThirdPartyManager.Pay(payParams, cb);
    }

    #endregion

    public enum PurchaseStatus
    {
        Success,
        Cancelled,
        Failed
    }
}
