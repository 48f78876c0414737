-- JSON for the globals jsonEncode and jsonDecode: a table with keys 1..n and no others is an array.
local json = {}

local escapes = { ['"'] = '\\"', ['\\'] = '\\\\', ['\b'] = '\\b', ['\f'] = '\\f', ['\n'] = '\\n', ['\r'] = '\\r', ['\t'] = '\\t' }

local function encodeString(s)
    return '"' .. s:gsub('[%c"\\]', function(c)
        return escapes[c] or string.format("\\u%04x", c:byte())
    end) .. '"'
end

local function isArray(t)
    local n = 0
    for _ in pairs(t) do
        n = n + 1
    end
    for i = 1, n do
        if t[i] == nil then
            return false
        end
    end
    return true, n
end

local encode

local function encodeTable(t, stack)
    if stack[t] then
        error("jsonEncode: circular table")
    end
    stack[t] = true
    local parts = {}
    local array, n = isArray(t)
    local out
    if array and n > 0 then
        for i = 1, n do
            parts[i] = encode(t[i], stack)
        end
        out = "[" .. table.concat(parts, ",") .. "]"
    else
        local keys = {}
        for k in pairs(t) do
            keys[#keys + 1] = tostring(k)
        end
        table.sort(keys)
        for _, k in ipairs(keys) do
            local v = t[k]
            if v == nil then
                v = t[tonumber(k)]
            end
            parts[#parts + 1] = encodeString(k) .. ":" .. encode(v, stack)
        end
        out = "{" .. table.concat(parts, ",") .. "}"
    end
    stack[t] = nil
    return out
end

encode = function(v, stack)
    local t = type(v)
    if v == nil then
        return "null"
    elseif t == "boolean" then
        return tostring(v)
    elseif t == "number" then
        if v ~= v or v == math.huge or v == -math.huge then
            error("jsonEncode: " .. tostring(v) .. " is not a JSON number")
        end
        if math.type(v) == "integer" or v == math.floor(v) and math.abs(v) < 2^53 then
            return string.format("%d", v)
        end
        return string.format("%.17g", v)
    elseif t == "string" then
        return encodeString(v)
    elseif t == "table" then
        return encodeTable(v, stack)
    end
    error("jsonEncode: cannot encode a " .. t)
end

function json.encode(v)
    return encode(v, {})
end

local decodeValue

local function skip(s, i)
    return s:find("[^ \t\r\n]", i) or #s + 1
end

local function fail(s, i, what)
    error(string.format("jsonDecode: %s at character %d", what, i))
end

local function utf8char(cp)
    return utf8.char(cp)
end

local function decodeString(s, i)
    local parts = {}
    local j = i + 1
    while true do
        local c = s:sub(j, j)
        if c == "" then
            fail(s, j, "unterminated string")
        elseif c == '"' then
            return table.concat(parts), j + 1
        elseif c == "\\" then
            local e = s:sub(j + 1, j + 1)
            local simple = { ['"'] = '"', ['\\'] = '\\', ['/'] = '/', b = '\b', f = '\f', n = '\n', r = '\r', t = '\t' }
            if simple[e] then
                parts[#parts + 1] = simple[e]
                j = j + 2
            elseif e == "u" then
                local cp = tonumber(s:sub(j + 2, j + 5), 16)
                if not cp then
                    fail(s, j, "bad unicode escape")
                end
                j = j + 6
                -- A surrogate pair makes one code point.
                if cp >= 0xD800 and cp <= 0xDBFF and s:sub(j, j + 1) == "\\u" then
                    local lo = tonumber(s:sub(j + 2, j + 5), 16)
                    if lo and lo >= 0xDC00 and lo <= 0xDFFF then
                        cp = 0x10000 + (cp - 0xD800) * 0x400 + (lo - 0xDC00)
                        j = j + 6
                    end
                end
                parts[#parts + 1] = utf8char(cp)
            else
                fail(s, j, "bad escape")
            end
        else
            local k = s:find('["\\]', j) or #s + 1
            parts[#parts + 1] = s:sub(j, k - 1)
            j = k
        end
    end
end

local function decodeArray(s, i)
    local t = {}
    i = skip(s, i + 1)
    if s:sub(i, i) == "]" then
        return t, i + 1
    end
    while true do
        local v
        v, i = decodeValue(s, i)
        t[#t + 1] = v
        i = skip(s, i)
        local c = s:sub(i, i)
        if c == "]" then
            return t, i + 1
        elseif c ~= "," then
            fail(s, i, "',' or ']' expected")
        end
        i = skip(s, i + 1)
    end
end

local function decodeObject(s, i)
    local t = {}
    i = skip(s, i + 1)
    if s:sub(i, i) == "}" then
        return t, i + 1
    end
    while true do
        if s:sub(i, i) ~= '"' then
            fail(s, i, "string key expected")
        end
        local k
        k, i = decodeString(s, i)
        i = skip(s, i)
        if s:sub(i, i) ~= ":" then
            fail(s, i, "':' expected")
        end
        local v
        v, i = decodeValue(s, skip(s, i + 1))
        t[k] = v
        i = skip(s, i)
        local c = s:sub(i, i)
        if c == "}" then
            return t, i + 1
        elseif c ~= "," then
            fail(s, i, "',' or '}' expected")
        end
        i = skip(s, i + 1)
    end
end

decodeValue = function(s, i)
    i = skip(s, i)
    local c = s:sub(i, i)
    if c == "{" then
        return decodeObject(s, i)
    elseif c == "[" then
        return decodeArray(s, i)
    elseif c == '"' then
        return decodeString(s, i)
    elseif s:sub(i, i + 3) == "true" then
        return true, i + 4
    elseif s:sub(i, i + 4) == "false" then
        return false, i + 5
    elseif s:sub(i, i + 3) == "null" then
        return nil, i + 4
    end
    local num = s:match("^-?%d+%.?%d*[eE]?[-+]?%d*", i)
    local v = num and math.tointeger(tonumber(num)) or tonumber(num or "")
    if v == nil then
        fail(s, i, "value expected")
    end
    return v, i + #num
end

function json.decode(s)
    local v, i = decodeValue(s, 1)
    i = skip(s, i)
    if i <= #s then
        fail(s, i, "trailing characters")
    end
    return v
end

return json
